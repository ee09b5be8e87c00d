using System.Collections.Generic;

namespace QuareFen.Presentation.Dialogs
{
    /// <summary>One kind of file a dialog can be asked for.</summary>
    public sealed record FileType(string Name, IReadOnlyList<string> Patterns);
}
