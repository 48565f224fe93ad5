/*
 * Holds a short and a detailed message for one pair of GenType and language ID.
 */
namespace GrapplerService
{
    public class HistoryLoc
    {
        public long GenType { get; set; }
        public int LangID { get; set; }
        public string ShortMsg { get; set; }
        public string DetailMsg { get; set; }
        public int handle { get; set; }
    }
}
