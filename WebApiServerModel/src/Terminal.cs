/*
 * Terminal identified by numeric id and call number, with model and display name.
 */
namespace WebApiServer.Model
{
    public class Terminal
    {
        public string terminal_call_num { get; set; }
        public long terminal_id { get; set; }
        public string terminal_model { get; set; }
        public string terminal_name { get; set; }
    }
}
