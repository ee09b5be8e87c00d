namespace MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport
{
    /// <summary>
    /// Which functions the running edition offers, each independent of the others;
    /// IsMonetizationEnabled is the only one that depends on the OS.
    /// </summary>
    public interface IFunctionalitySupport
    {
        /// <summary>
        /// Account is enabled in both editions.
        /// </summary>
        bool SupportsAccount { get; }

        /// <summary>
        /// Only in OfficeSuite+PDF.
        /// </summary>
        bool SupportsTelreZo { get; }

        /// <summary>
        /// Applies to both editions based on the OS. False for Store and non-Windows platforms.
        /// </summary>
        bool IsMonetizationEnabled { get; }

        /// <summary>
        /// AI Assistant, Paraphraser function.
        /// </summary>
        bool SupportsAIParaphraser { get; }

        /// <summary>
        /// Translate feature.
        /// </summary>
        bool SupportsTranslate { get; }

        /// <summary>
        /// Convert from document to PDF.
        /// </summary>
        bool SupportsConvert { get; }

        /// <summary>
        /// Convert pdf to docx.
        /// </summary>
        bool SupportsConvertPaidEngines { get; }

        /// <summary>
        /// Used for Open with.
        /// </summary>
        bool SupportsConvertDocumentsToPdf { get; }

        /// <summary>
        /// Evrotrust signatures.
        /// </summary>
        bool SupportsEvrotrust { get; }

        /// <summary>
        /// Form Builder / AcroForms.
        /// </summary>
        bool SupportsForms { get; }

        /// <summary>
        /// Redact purchase feature.
        /// </summary>
        bool SupportsRedact { get; }

        /// <summary>
        /// OCR purchase feature.
        /// </summary>
        bool SupportsOCR { get; }

        /// <summary>
        /// Export to PDF.
        /// </summary>
        bool SupportsExportToPdf { get; }
    }
}
