/*
 * Paged query filter carrying a meeting id list, organization and user ids, and page number and
 * size as longs.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class ClientWorkQuery
    {
        public List<string> meetingIds { get; set; }
        public long organizationId { get; set; }
        public long pageNum { get; set; }
        public long pageSize { get; set; }
        public long userId { get; set; }
    }
}
