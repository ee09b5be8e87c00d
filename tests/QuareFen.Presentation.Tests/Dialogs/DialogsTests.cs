/*
 * Tests the dialog layer through DialogComposition, with each test's user action playing the
 * person at the screen. The message-box tests cover answering by a pressed button or by dismissal,
 * and the question and notice wrappers built on it. The file tests cover open and save questions
 * returning the picked paths. Other cases check that content which cannot be answered is refused
 * before any scope exists, and how a WPF filter string is parsed.
 */
using QuareFen.Presentation.Dialogs;

namespace QuareFen.Presentation.Tests.Dialogs;

public sealed class DialogsTests
{
    [Fact]
    public async Task ADialogShowsInItsOwnScopeAndAnswersWithTheStoredResultOrTheDismissedOne()
    {
        // Pressing a button answers, while closing the host with no button gives the dismissed
        // answer, which the second assertion expects to be Cancel.
        var composition = new DialogComposition((viewModel, host) =>
        {
            var box = (MessageBoxViewModel)viewModel;
            if (box.Content.Title == "press")
                box.Answers[1].Execute(null);
            else
                host.Close();
        });
        var dialog = composition.MessageBoxDialog();
        var content = MessageBoxContent.Of(MessageBoxText.YesNoCancel("press", "Save?", MessageBoxSeverity.Question));

        Assert.Equal(new MessageBoxAnswer(YesNoCancel.No), await dialog.ShowAsync(content));
        Assert.Equal(new MessageBoxAnswer(YesNoCancel.Cancel), await dialog.ShowAsync(content with { Title = "close" }));
        // This plain Dialog ignores any answer; it still gets its own scope, which makes three in
        // all.
        await new Dialog<MessageBoxViewModel, MessageBoxContent>(composition.Service, DialogComposition.MessageBox).ShowAsync(content);

        // Each presentation saw exactly one open dialog in its chain, its own, because every
        // showing runs in a new scope.
        Assert.Equal([1, 1, 1], composition.OpenDialogsWhilePresenting);
        // Once the first showing ended, its scope's host has no dialog left open.
        Assert.Equal(0, composition.Scopes[0].Host.Chain.OpenDialogs);
        Assert.Equal(3, composition.Scopes.Count);
        Assert.All(composition.Scopes, scope => Assert.True(scope.Disposed));
        // The session ended with its showing, so a late answer cannot close a later one.
        Assert.Throws<ObjectDisposedException>(() => ((DialogSession<MessageBoxAnswer>)composition.Sessions[0]).Close());
        // The one registration takes the content as input, so a dialog asking for none is refused when composed.
        Assert.Throws<InvalidOperationException>(() => new Dialog<MessageBoxViewModel>(composition.Service, new DialogKey<MessageBoxViewModel>()));
    }

    [Fact]
    public async Task AQuestionGetsThePressedButtonsAnswerAndANoticeItsOneButton()
    {
        var shown = new List<MessageBoxViewModel>();
        var composition = new DialogComposition((viewModel, _) =>
        {
            var box = (MessageBoxViewModel)viewModel;
            shown.Add(box);
            // Pressing index 1 when there are several buttons and index 0 otherwise gives No for
            // the three-button question and Ok for the one-button notice.
            box.Answers[box.Answers.Count > 1 ? 1 : 0].Execute(null);
        });
        var question = new MessageBoxQuestion<string, YesNoCancel>(
            composition.MessageBoxDialog(), new Wording<YesNoCancel>(MessageBoxText.YesNoCancel("Save", "", MessageBoxSeverity.Question)));
        var notice = new MessageBoxNotice<string>(composition.MessageBoxDialog(), new NoticeWording());

        Assert.Equal(YesNoCancel.No, await question.AskAsync("Save Report.docx?"));
        await notice.ShowAsync("Report.docx was saved.");

        // The question has three buttons and the notice one, in the order shown.
        Assert.Equal([3, 1], shown.Select(box => box.Answers.Count));
        Assert.Equal("Save Report.docx?", shown[0].Content.Message);
        Assert.Equal(StandardLabel.Ok, shown[1].Content.Buttons[0].Label.Kind);
    }

    [Fact]
    public async Task FileQuestionsAnswerWithThePickedPaths()
    {
        var allowMultiple = new List<bool>();
        var composition = new DialogComposition((viewModel, host) =>
        {
            if (viewModel is SaveFileDialogViewModel save)
                save.Choose(save.Content.Text.SuggestedFileName + save.Content.Text.DefaultExtension);
            else if (viewModel is OpenFileDialogViewModel { Content.Text.Title: "Open" } open)
            {
                // Only open dialogs titled "Open" pick files; a "Cancelled" request falls through
                // to Close.
                allowMultiple.Add(open.Content.AllowMultiple);
                open.Pick(["a.docx", "b.docx"]);
            }
            else
                host.Close();
        });
        var wording = new FileWording(WpfFileFilter.Parse("Word documents|*.docx;*.doc"));

        // The single-file question answers with the first of the two picked paths.
        Assert.Equal("a.docx", await new OpenFileQuestion<string>(composition.OpenFileDialog(), wording).AskAsync("Open"));
        // A closed open-file dialog gives null to the single-file question and an empty list to
        // the multi-file one.
        Assert.Null(await new OpenFileQuestion<string>(composition.OpenFileDialog(), wording).AskAsync("Cancelled"));
        Assert.Equal(["a.docx", "b.docx"], await new OpenFilesQuestion<string>(composition.OpenFileDialog(), wording).AskAsync("Open"));
        Assert.Empty(await new OpenFilesQuestion<string>(composition.OpenFileDialog(), wording).AskAsync("Cancelled"));
        Assert.Equal("Report.docx", await new SaveFileQuestion<string>(composition.SaveFileDialog(), wording).AskAsync("Report"));
        // The single-file question asks for one file and the multi-file one for several; the
        // cancelled showings add nothing here.
        Assert.Equal([false, true], allowMultiple);
    }

    [Fact]
    public async Task AMessageBoxOrFileDialogThatCannotBeAnsweredIsRefusedBeforeItIsShown()
    {
        // If a dialog were shown, this user action would throw the same exception type as a
        // refusal, so the empty Scopes check at the end is what shows none got that far.
        var composition = new DialogComposition((_, _) => throw new InvalidOperationException("shown"));
        var yes = new MessageBoxButton<YesNo>(MessageBoxLabel.Standard(StandardLabel.Yes), YesNo.Yes);
        var text = new MessageBoxText<YesNo>("t", "m", MessageBoxSeverity.None, [yes], YesNo.No);
        var word = new FileType("Word", ["*.docx"]);
        // The four texts have no buttons, four buttons, a button with a default label, and a
        // default index of 2 for two buttons.
        MessageBoxText<YesNo>[] texts = [text with { Buttons = [] }, text with { Buttons = [yes, yes, yes, yes] },
            text with { Buttons = [yes with { Label = default }] }, text with { Buttons = [yes, yes], DefaultButtonIndex = 2 }];
        // The wordings have no file types, a type holding a blank pattern, and a default type
        // index of 1 with only one type.
        FileWording[] wordings = [new([]), new([word, new FileType("Text", ["*.txt", " "])]), new([word], defaultFileType: 1)];

        foreach (var unanswerable in texts)
            await Assert.ThrowsAsync<InvalidOperationException>(() => new MessageBoxQuestion<string, YesNo>(composition.MessageBoxDialog(), new Wording<YesNo>(unanswerable)).AskAsync("q"));
        foreach (var unshowable in wordings)
            await Assert.ThrowsAsync<InvalidOperationException>(() => new OpenFileQuestion<string>(composition.OpenFileDialog(), unshowable).AskAsync("Open"));
        // A save dialog with no file types is refused the same way.
        await Assert.ThrowsAsync<InvalidOperationException>(() => new SaveFileQuestion<string>(composition.SaveFileDialog(), new FileWording([])).AskAsync("Report"));
        Assert.Empty(composition.Scopes);
    }

    [Fact]
    public void AWpfFilterKeepsOnlyPairsWithADescriptionAndExtensions()
    {
        // The blank pattern in Word is dropped; " " has no description, Empty has only blank
        // patterns, and Orphan has no pattern part, so all three pairs go.
        var types = WpfFileFilter.Parse("Word|*.docx; ;*.doc| |*.txt|Empty| ; |Excel|*.xlsx|Orphan");

        Assert.Equal(["Word", "Excel"], types.Select(type => type.Name));
        Assert.Equal(["*.docx", "*.doc"], types[0].Patterns);
    }

    private sealed class Wording<TAnswer>(MessageBoxText<TAnswer> text) : IMessageBoxWording<string, TAnswer>
    {
        /// <summary>
        /// Only the message changes; title, buttons and default stay as given.
        /// </summary>
        public MessageBoxText<TAnswer> Word(string question) => text with { Message = question };
    }

    private sealed class NoticeWording : IMessageBoxWording<string>
    {
        public MessageBoxText Word(string notice) => MessageBoxText.Ok("Saved", notice, MessageBoxSeverity.Information);
    }

    private sealed class FileWording(IReadOnlyList<FileType> types, int defaultFileType = 0)
        : IOpenFileWording<string>, ISaveFileWording<string>
    {
        /// <summary>
        /// The request becomes the title, which the user actions above match on.
        /// </summary>
        OpenFileText IOpenFileWording<string>.Word(string request) => new(request, types, defaultFileType);
        /// <summary>
        /// The request serves as both title and suggested file name, with ".docx" as the default
        /// extension.
        /// </summary>
        SaveFileText ISaveFileWording<string>.Word(string request) => new(request, types, request, ".docx");
    }
}
