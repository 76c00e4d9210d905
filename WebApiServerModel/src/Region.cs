/*
 * Region entry with names, ISO2 and ISO3 codes, region and area codes and a domain; LetterRegion
 * groups regions under a single letter string.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class Region : BaseDataWithId
    {
        public string name { get; set; }
        public string name_zh { get; set; }
        public string iso2 { get; set; }
        public string iso3 { get; set; }
        public string region_code { get; set; }
        public string area_code { get; set; }
        public string domain { get; set; }
        public string remark { get; set; }
    }

    public class LetterRegion
    {
        public string letter { get; set; }
        public List<Region> region_list { get; set; }
    }
}
