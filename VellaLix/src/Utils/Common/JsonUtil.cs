/*
 * Converts objects to and from JSON text through either Json.NET or DataContractJsonSerializer.
 * Each reading method catches every exception, logs it and returns null or default(T), so a caller
 * can't tell malformed input from a literal JSON null. The Json.NET readers use
 * NullValueHandling.Ignore, so a JSON null leaves the target member at its initial value instead
 * of overwriting it. toJson2 and toObject2 follow data-contract rules instead of Json.NET's.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace VellaLix.Utils.Common
{
    public class JsonUtil
    {
        private static ILog mLogger = LogManager.GetLogger("JsonUtil");


        /// <summary>
        ///  对象转成Json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Json字符串转成对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        /// <returns></returns>
        public static T toObject<T>(string text)
        {
            try
            {
                // On failure this returns default(T); for example, toObject<int>("x") gives 0, not
                // an exception.
                return (T)JsonConvert.DeserializeObject(text, typeof(T), new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                mLogger.Debug("JsonConvert Text:" + text + ",type:" + typeof(T).Name);
            }

            return default(T);
        }

        /// <summary>
        /// The second argument serves only as a type template for an anonymous type; its values are
        /// not read into the result.
        /// </summary>
        public static T toAnonymousObject<T>(string text, T anonymouseObj)
        {
            try
            {
                return JsonConvert.DeserializeAnonymousType(text, anonymouseObj, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                mLogger.Debug("toAnonymousObject Text:" + text + ",type:" + typeof(T).Name);
            }

            return default(T);
        }

        public static object toObject(string text, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(text, type, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                mLogger.Error("JsonConvert Text:" + text + ",type:" + type?.Name);
            }

            return null;
        }

        /// <summary>
        /// Returns null on any failure, including a null obj, because obj.GetType() throws inside
        /// the try.
        /// </summary>
        public static string toJson2(object obj)
        {
            string jsonData = "";
            try
            {
                DataContractJsonSerializer dcsJson = new DataContractJsonSerializer(obj.GetType());
                using (MemoryStream stream = new MemoryStream())
                {
                    dcsJson.WriteObject(stream, obj);
                    jsonData = Encoding.UTF8.GetString(stream.ToArray());
                }

            }
            catch (Exception e)
            {
                mLogger.Error("toJson2 type:" + obj?.GetType().Name, e);
                return null;
            }			
            
            return jsonData;
        }
       /// <summary>
       /// Returns null when reading fails, including for null text, since GetBytes throws inside
       /// the try.
       /// </summary>
       public static object toObject2(string text, Type type)
	   {
			object ret = null;
			try
			{
				DataContractJsonSerializer dcsJson = new DataContractJsonSerializer(type);
				using(MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
				{
					ret = dcsJson.ReadObject(stream);
				}
			}
			catch(Exception e)
			{
				mLogger.Debug(e.StackTrace);
			}
			return ret;
	   }
    }


}
