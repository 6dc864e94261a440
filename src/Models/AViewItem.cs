/*
 * One auto-response rule: data to match on receive, a reply sent after Delay milliseconds, hex and
 * CRLF flags, a verification choice and a note.
 */
namespace IXTANEX.Models
{
    public class AViewItem
    {
        private int _No;


        public int No { get { return _No; } set { _No = value; } }
        public string Recevie { get; set; }

        public bool HexRecevie { get; set; }
        public string Send { get; set; }
        public int Delay { get; set; }
        public bool HexSend { get; set; }
        public bool AppendCrLf { get; set; }
        public string RecevieVerify { get; set; }
        public string explain { get; set; }
    }
}
