/*
 * Group with code, name and description on top of BaseDataWithId.
 */
namespace WebApiServer.Model
{
    public class Group : BaseDataWithId
    {
        public string code { get; set; }
        public string description { get; set; }
        public string name { get; set; }
    }
}
