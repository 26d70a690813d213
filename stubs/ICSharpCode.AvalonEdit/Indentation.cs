// Stand-in for AvalonEdit's indentation strategy contract and its default (keep the previous line's indentation).
namespace ICSharpCode.AvalonEdit.Indentation
{
    public interface IIndentationStrategy
    {
    }

    public class DefaultIndentationStrategy : IIndentationStrategy
    {
    }
}
