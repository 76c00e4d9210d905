/*
 * Names six room call kinds, valued 0 to 5 in declared order.
 */
namespace IStreamCommunication
{
    public enum RoomCallType
    {
        AudioVideo,
        Monitor,
        Video,
        Callin,
        BigCall,
        Auto,
    }
}
