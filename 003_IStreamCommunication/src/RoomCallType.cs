namespace IStreamCommunication
{
    public enum RoomCallType
    {
        AudioVideo,
        Monitor,
    }
}
