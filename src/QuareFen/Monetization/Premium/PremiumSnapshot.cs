namespace QuareFen.Monetization.Premium;

/// <summary>
/// The edition's access state at one moment; two snapshots are compared field by field to tell
/// what a change moved. A new snapshot is unpaid: every flag off, no storage.
/// </summary>
public sealed record PremiumSnapshot
{
    /// <summary>Full edition access.</summary>
    public bool IsPremium { get; init; }

    /// <summary>Whether any product grants a Premium feature.</summary>
    public bool HasAnyProductPremiumFeature { get; init; }

    /// <summary>Whether the access is the Ultimate edition.</summary>
    public bool IsUltimate { get; init; }

    /// <summary>Whether a one-off edition is applied.</summary>
    public bool IsOneOff { get; init; }

    /// <summary>Whether a one-off edition was applied before.</summary>
    public bool IsPreviousOneOff { get; init; }

    /// <summary>A device limit is in effect.</summary>
    public bool IsRestrictedByDeviceLimit { get; init; }

    /// <summary>Conversion of PDF documents.</summary>
    public bool IsPdfConvertSupported { get; init; }

    /// <summary>Conversion of documents to PDF.</summary>
    public bool IsConvertDocumentsToPdfSupported { get; init; }

    /// <summary>Conversions done by the paid engines.</summary>
    public bool IsPaidEnginesPdfConvertSupported { get; init; }

    /// <summary>The suite's own PDF functions.</summary>
    public bool IsOfficeSuitePdfSupported { get; init; }

    /// <summary>Editing of PDF documents.</summary>
    public bool IsPdfEditingSupported { get; init; }

    /// <summary>Editing of AcroForms.</summary>
    public bool IsEditFormsPdfSupported { get; init; }

    /// <summary>Conversion of Apple iWork files.</summary>
    public bool IsAppleiWorkFileConvertSupported { get; init; }

    /// <summary>Whether the access covers the iOS platform.</summary>
    public bool IsIOSSupported { get; init; }

    /// <summary>Translation.</summary>
    public bool IsTranslationSupported { get; init; }

    /// <summary>The AI assistant tools.</summary>
    public bool IsAIAssistantSupported { get; init; }

    /// <summary>Whether the access covers the Android platform.</summary>
    public bool IsAndroidSupported { get; init; }

    /// <summary>The storage size the access grants.</summary>
    public long StorageSize { get; init; }

    /// <summary>A trial is active.</summary>
    public bool InTrial { get; init; }

    /// <summary>The active trial is a standalone one.</summary>
    public bool IsStandaloneTrial { get; init; }

    /// <summary>OCR.</summary>
    public bool IsOCRSupported { get; init; }

    /// <summary>Redaction.</summary>
    public bool IsRedactSupported { get; init; }

    /// <summary>Evrotrust signatures.</summary>
    public bool IsEvrotrustSupported { get; init; }

    /// <summary>Export to PDF.</summary>
    public bool IsExportToPdfSupported { get; init; }

    /// <summary>Whether an upgrade of the edition is offered.</summary>
    public bool CanUpgrade { get; init; }
}
