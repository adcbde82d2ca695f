/*
 * Filter passed to ReadTexts: a nullable translation id, nullable verse-id bounds and a parsed
 * text query.
 */
using SylaVo.DataAccess.TextQueryParser;

namespace SylaVo.DataAccess.Models.Data
{
    public class TextFilterData
    {
        public int? TranslationId { get; set; }
        public int? BeginVerseId { get; set; }
        public int? EndVerseId { get; set; }
        public IQueryTerm TextQuery { get; set; }
    }
}
