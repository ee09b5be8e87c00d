using QuareFen.MSConnect.Data;

namespace MiraLor.AppMode;

/// <summary>
/// The running edition: its view mode, its watermark rule, and the functions its access grants.
/// </summary>
public interface IApplicationMode
{
    /// <summary>Raised when the access state changes; handlers read the current values.</summary>
    event EventHandler<ApplicationModeChangedEventArgs> ModeChanged;

    /// <summary>Raised when <see cref="SaveWithWatermark"/> may have changed.</summary>
    event EventHandler SaveWithWatermarkChanged;

    /// <summary>Whether the document is shown for viewing only, and why.</summary>
    ViewModeService ViewMode { get; }

    /// <summary>Whether saved documents carry a watermark.</summary>
    bool SaveWithWatermark { get; }

    /// <summary>Full edition access.</summary>
    bool IsPremium { get; }

    /// <summary>Whether a one-off edition is applied.</summary>
    bool IsOneOff { get; }

    /// <summary>Whether an upgrade of the edition is offered.</summary>
    bool CanUpgrade { get; }

    /// <summary>The AI assistant tools.</summary>
    bool IsAIAssistantSupported { get; }

    /// <summary>Conversion of PDF documents.</summary>
    bool IsPdfConvertSupported { get; }

    /// <summary>Conversions done by the paid engines.</summary>
    bool IsPaidEnginesPdfConvertSupported { get; }

    /// <summary>Conversion of documents to PDF.</summary>
    bool IsConvertDocumentsToPdfSupported { get; }

    /// <summary>Evrotrust signatures.</summary>
    bool IsEvrotrustSupported { get; }

    /// <summary>Translation.</summary>
    bool IsTranslationSupported { get; }

    /// <summary>Editing of AcroForms.</summary>
    bool IsEditFormsPdfSupported { get; }

    /// <summary>Redaction.</summary>
    bool IsRedactSupported { get; }

    /// <summary>OCR.</summary>
    bool IsOCRSupported { get; }

    /// <summary>Export to PDF.</summary>
    bool IsExportToPdfSupported { get; }
}
