/*
 * Reports which app features should appear available by deriving each flag from the current
 * application mode on every read, with no stored values. When the mode raises ModeChanged, it
 * fires PropertyChanged for all thirteen flags so bound views read them again. The three
 * constant-true virtual flags, plus the virtual AI flag, are the points that derived classes
 * override.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Monetization.Premium;
using MiraLor.AppMode;

namespace MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;

public class FunctionalitySupport : ObservableObject, IFunctionalitySupport
{
    protected readonly IApplicationMode applicationMode;

    public virtual bool IsMonetizationEnabled => true;
    public virtual bool SupportsTelreZo => true;
    public virtual bool SupportsAccount => true;

    /// <summary>
    /// Virtual, unlike the other mode-derived flags, so a subclass can replace it outright.
    /// </summary>
    public virtual bool SupportsAIParaphraser => IsSupported(applicationMode.IsAIAssistantSupported);
    public bool SupportsConvert => IsSupported(applicationMode.IsPdfConvertSupported);
    public bool SupportsConvertPaidEngines => IsSupported(applicationMode.IsPaidEnginesPdfConvertSupported);
    public bool SupportsConvertDocumentsToPdf => IsSupported(applicationMode.IsConvertDocumentsToPdfSupported);
    public bool SupportsEvrotrust => IsSupported(applicationMode.IsEvrotrustSupported);
    public bool SupportsTranslate => IsSupported(applicationMode.IsTranslationSupported);
    public bool SupportsForms => IsSupported(applicationMode.IsEditFormsPdfSupported);
    public bool SupportsRedact => IsSupported(applicationMode.IsRedactSupported);
    public bool SupportsOCR => IsSupported(applicationMode.IsOCRSupported);
    public bool SupportsExportToPdf => IsSupported(applicationMode.IsExportToPdfSupported);

    public FunctionalitySupport(IApplicationMode applicationMode)
    {
        // Every flag is announced, the constant ones included, because overrides in derived
        // classes may compute them from the mode.
        applicationMode.ModeChanged += (s, e) =>
        {
            OnPropertyChanged(nameof(SupportsAIParaphraser));
            OnPropertyChanged(nameof(SupportsConvert));
            OnPropertyChanged(nameof(SupportsConvertPaidEngines));
            OnPropertyChanged(nameof(SupportsConvertDocumentsToPdf));
            OnPropertyChanged(nameof(SupportsEvrotrust));
            OnPropertyChanged(nameof(SupportsAccount));
            OnPropertyChanged(nameof(SupportsTelreZo));
            OnPropertyChanged(nameof(SupportsTranslate));
            OnPropertyChanged(nameof(IsMonetizationEnabled));
            OnPropertyChanged(nameof(SupportsForms));
            OnPropertyChanged(nameof(SupportsRedact));
            OnPropertyChanged(nameof(SupportsOCR));
            OnPropertyChanged(nameof(SupportsExportToPdf));
        };

        this.applicationMode = applicationMode;
    }

    /// <summary>
    /// A feature counts as supported when the mode enables it or when the user can still upgrade.
    /// For example, CanUpgrade false and IsOCRSupported false gives SupportsOCR false, while
    /// CanUpgrade true makes it true whatever the feature flag says.
    /// </summary>
    private bool IsSupported(bool featureSupported) => applicationMode.CanUpgrade || featureSupported;
}
