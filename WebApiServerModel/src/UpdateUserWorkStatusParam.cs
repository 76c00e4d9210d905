/*
 * Parameters for updating a user's work: status, numeric score, comment, tags and the teacher,
 * work and record ids.
 */
namespace WebApiServer.Model
{
    public class UpdateUserWorkStatusParam
    {
        public string comment { get; set; }
        public long id { get; set; }
        public double score { get; set; }
        public int status { get; set; }
        public string tags { get; set; }
        public long teacherId { get; set; }
        public long workId { get; set; }
    }
}
