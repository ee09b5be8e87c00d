namespace MiraLor.AppMode;

/// <summary>
/// Whether the document is shown for viewing only: it is when the user chose view mode or when
/// editing is restricted, and editing is enabled when it is not. <see cref="Changed"/> is raised
/// when either input changes.
/// </summary>
public sealed class ViewModeService
{
    private bool isUserViewMode;
    private bool isEditingRestricted;

    /// <summary>Raised after <see cref="IsUserViewMode"/> or <see cref="IsEditingRestricted"/> changed.</summary>
    public event EventHandler? Changed;

    /// <summary>Whether the user chose to view the document only.</summary>
    public bool IsUserViewMode
    {
        get => this.isUserViewMode;
        set => this.Set(ref this.isUserViewMode, value);
    }

    /// <summary>Whether editing the document is restricted.</summary>
    public bool IsEditingRestricted
    {
        get => this.isEditingRestricted;
        set => this.Set(ref this.isEditingRestricted, value);
    }

    /// <summary>Whether the document is shown for viewing only.</summary>
    public bool IsViewMode => this.IsUserViewMode || this.IsEditingRestricted;

    /// <summary>Whether the document can be edited.</summary>
    public bool IsEditingEnabled => !this.IsViewMode;

    private void Set(ref bool field, bool value)
    {
        if (field == value)
            return;

        field = value;
        this.Changed?.Invoke(this, EventArgs.Empty);
    }
}
