// Stand-in for the host's client-file (BAR/PAR) request line: one line of a client file to create.
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class ClientFileRequestLine
    {
        public ClientFileRequestLine(int lineNumber, string moveIndicator, string data, int tid, string field1, string field2, string field3)
        {
            LineNumber = lineNumber;
            MoveIndicator = moveIndicator;
            Data = data;
            Tid = tid;
            Field1 = field1;
            Field2 = field2;
            Field3 = field3;
        }

        public int LineNumber { get; }
        public string MoveIndicator { get; }
        public string Data { get; }
        public int Tid { get; }
        public string Field1 { get; }
        public string Field2 { get; }
        public string Field3 { get; }
    }
}
