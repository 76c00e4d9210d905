/*
 * Role definition with code, name, description, product id and boolean status and type flags.
 */
namespace WebApiServer.Model
{
    public class Role : BaseDataWithId
    {
        public string code { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        public long product_id { get; set; }
        public bool status { get; set; }
        public bool type { get; set; }
    }
}
