/*
 * QuestionBase plus its list of TmsOption answer options.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class TmsQuestion : QuestionBase
    {
        public List<TmsOption> optionList { get; set; }
    }
}
