/*
 * Checks when CloudNameValidator and LocalNameValidator count a name as taken and which names they
 * accept as legal.
 */
using QuareFen.Presentation.FileNames;

namespace QuareFen.Presentation.Tests.FileNames;

public sealed class NameValidatorTests
{
    [Fact]
    public void ACloudNameIsTakenOnlyByAnExactMatchWithTheExtensionAndHoldsAtMost255Characters()
    {
        var validator = new CloudNameValidator(["Report.docx", "Plans"], ".docx");

        // " Report " is trimmed and given the extension, so it matches "Report.docx"; "report"
        // differs in case, and "Plans.docx" is not listed.
        Assert.True(validator.Exist(" Report "));
        Assert.False(validator.Exist("report"));
        Assert.False(validator.Exist("Plans"));
        // An extension of a single space adds nothing, so "Plans" matches as it is.
        Assert.True(new CloudNameValidator(["Plans"], " ").Exist("Plans"));
        Assert.False(validator.IsLegal(new string('a', 256)));
    }

    [Theory]
    [InlineData("Budget 2026", true)]
    [InlineData("", false)]
    [InlineData(" Budget", false)]
    [InlineData("Budget?", false)]
    [InlineData(".hidden", false)]
    [InlineData("_FileCommanderFolder_x", false)]
    public void ACloudNameIsLegalWithoutEdgeSpacesReservedCharactersOrAHiddenPrefix(string name, bool legal)
    {
        Assert.Equal(legal, new CloudNameValidator().IsLegal(name));
    }

    [Fact]
    public void ALocalNameIsTakenByAFileOrFolderUnderTheRootAndLegalWithoutPathCharacters()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        try
        {
            File.WriteAllText(Path.Combine(root, "Report.docx"), "");
            Directory.CreateDirectory(Path.Combine(root, "Plans"));

            // The extension given replaces the typed one, and the edge spaces go, so " Report.txt
            // " is checked as "Report.docx".
            Assert.True(new LocalNameValidator(root, ".docx").Exist(" Report.txt "));
            Assert.False(new LocalNameValidator(root, ".xlsx").Exist("Report"));
            Assert.True(new LocalNameValidator(root).Exist("Plans"));
            // With no extension, "Report" does not match the file "Report.docx".
            Assert.False(new LocalNameValidator(root).Exist("Report"));

            var validator = new LocalNameValidator(root);
            // Unlike a cloud name, a local name may carry edge spaces.
            Assert.True(validator.IsLegal(" Budget "));
            Assert.False(validator.IsLegal("Plans/Budget"));
            Assert.False(validator.IsLegal(new string('a', 256)));
        }
        finally
        {
            Directory.Delete(root, recursive: true);
        }
    }
}
