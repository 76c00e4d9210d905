/*
 * Live state of a lesson room, extending LearnBaseData with hand and overall status codes, the
 * on-stage record, the raise-hand list, and the current HTML, question and rest records.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class CourseRoomInfo : LearnBaseData
    {
        public int handStatus { get; set; }
        public long lessonId { get; set; }
        public Record onStageRecordDO { get; set; }
        public List<Record> raiseHandRecordList { get; set; }
        public RecordStartHtml startHtmlRecordDO { get; set; }
        public RecordStartQuestion startQuestionRecord { get; set; }
        public int status { get; set; }
        public RecordTakeRest takeRestRecordDO { get; set; }
    }
}
