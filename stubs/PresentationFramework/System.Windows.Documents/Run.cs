// Stand-in for WPF's text run (System.Windows.Documents.Run): it only holds its text.
namespace System.Windows.Documents
{
    public class Run : Inline
    {
        public Run()
        {
        }

        public Run(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
