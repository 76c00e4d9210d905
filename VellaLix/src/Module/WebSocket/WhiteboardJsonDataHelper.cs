/*
 * Helpers turn whiteboard JSON strings into a command type or a StartOrStopData object through
 * JsonUtil.toObject, falling back to UNKNOWN or null.
 */
using System;
using VellaLix.Utils.Common;
namespace VellaLix.Module.WebSocket
{
    public class WhiteboardJsonDataHelper
    {

        /// <summary>
        /// This reads only the numeric type field through CommandTypeMetaData.
        /// </summary>
        public static WhiteboardCommandType ParseCommandType(String jsonStr)
        {
            WhiteboardCommandType cmdType = WhiteboardCommandType.UNKNOWN;
            Object metaData = JsonUtil.toObject(jsonStr, typeof(CommandTypeMetaData));
            if (metaData != null)
            {
                CommandTypeMetaData typeObj = metaData as CommandTypeMetaData;
                // A number that no WhiteboardCommandType member defines stays UNKNOWN instead of
                // becoming an unnamed enum value.
                if ((typeObj != null) && Enum.IsDefined(typeof(WhiteboardCommandType), typeObj.type))
                {
                    cmdType = (WhiteboardCommandType)Enum.ToObject(typeof(WhiteboardCommandType), typeObj.type);
                }
            }
            return cmdType;
        }

        /// <summary>
        /// This returns null when deserialization yields nothing or an object of another type.
        /// </summary>
        public static StartOrStopData ConverterToStartOrStopData(String jsonStr)
        {
            StartOrStopData cmdData = null;
            Object metaData = JsonUtil.toObject(jsonStr, typeof(StartOrStopData));
            if (metaData != null)
            {
                cmdData = metaData as StartOrStopData;
            }
            return cmdData;
        }
    }
}
