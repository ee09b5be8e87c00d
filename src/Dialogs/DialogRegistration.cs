using System;
using QuareFen.Core.Contracts;

namespace QuareFen.Presentation.Dialogs;

/// <summary>
/// Pairs a dialog view model that takes no input with its view.
/// </summary>
/// <remarks>
/// Holds factories rather than instances, so that each open builds its own view
/// model and its own view. The view model's factory returns an
/// <see cref="Owned{TOwned}"/>, whose handle becomes the surface's ownership.
/// </remarks>
public sealed class DialogRegistration<TViewModel, TView> : IDialogRegistration
    where TViewModel : class, IDialogViewModel
    where TView : class, IDialogView<TViewModel>
{
    private readonly Func<Owned<TViewModel>> viewModelFactory;
    private readonly Func<TView> viewFactory;

    /// <summary>Wires the registration to its view model and its view.</summary>
    /// <param name="key">The registration key this view model's dialogs are opened by.</param>
    /// <param name="viewModel">Builds one dialog's view model, together with the handle that owns it.</param>
    /// <param name="view">Builds one dialog's view.</param>
    public DialogRegistration(
        IDialogRegistration<TViewModel> key,
        Func<Owned<TViewModel>> viewModel,
        Func<TView> view)
    {
        // The key is checked but not kept; it is taken only so that this registration is tied to
        // one particular registration key.
        ArgumentNullException.ThrowIfNull(key);
        ArgumentNullException.ThrowIfNull(viewModel);
        ArgumentNullException.ThrowIfNull(view);
        this.viewModelFactory = viewModel;
        this.viewFactory = view;
    }

    /// <inheritdoc />
    public Type ViewModelType => typeof(TViewModel);

    /// <inheritdoc />
    /// <remarks>
    /// There is no input type: this registration takes none. The registration
    /// that does is <see cref="DialogRegistration{TViewModel, TView, TInput}"/>.
    /// </remarks>
    public Type? InputType => null;

    /// <inheritdoc />
    /// <remarks>
    /// Builds the view model and the view and connects them. The view model's
    /// handle becomes the surface's ownership, so disposing the surface disposes
    /// the view model. <paramref name="input"/> is ignored.
    /// </remarks>
    public DialogSurface Create(object? input)
    {
        // Both factories run on every open, so no view model or view is shared between two
        // dialogs.
        var viewModel = this.viewModelFactory();
        var view = this.viewFactory();
        // The view is given the view model before the surface exists, so it is already bound when
        // its owner receives it.
        view.ViewModel = viewModel.Value;
        // The Owned wrapper becomes the surface's ownership, so disposing the surface releases the
        // view model.
        return new DialogSurface(viewModel.Value, view, viewModel);
    }
}

/// <summary>
/// Pairs a dialog view model that is built from an input with its view.
/// The same as <see cref="DialogRegistration{TViewModel, TView}"/>, except that the
/// view model's factory takes the input the dialog was opened with.
/// </summary>
public sealed class DialogRegistration<TViewModel, TView, TInput> : IDialogRegistration
    where TViewModel : class, IDialogViewModel
    where TView : class, IDialogView<TViewModel>
{
    private readonly Func<TInput, Owned<TViewModel>> viewModelFactory;
    private readonly Func<TView> viewFactory;

    /// <summary>Wires the registration to its view model and its view.</summary>
    /// <param name="key">The registration key this view model's dialogs are opened by.</param>
    /// <param name="viewModel">
    /// Builds one dialog's view model from the input it was opened with, together
    /// with the handle that owns it.
    /// </param>
    /// <param name="view">Builds one dialog's view.</param>
    public DialogRegistration(
        IDialogRegistration<TViewModel, TInput> key,
        Func<TInput, Owned<TViewModel>> viewModel,
        Func<TView> view)
    {
        // The key is checked but not kept; it ties this registration to a key that names both the
        // view model and the input type.
        ArgumentNullException.ThrowIfNull(key);
        ArgumentNullException.ThrowIfNull(viewModel);
        ArgumentNullException.ThrowIfNull(view);
        this.viewModelFactory = viewModel;
        this.viewFactory = view;
    }

    /// <inheritdoc />
    public Type ViewModelType => typeof(TViewModel);

    /// <inheritdoc />
    public Type? InputType => typeof(TInput);

    /// <inheritdoc />
    /// <remarks>
    /// Throws when <paramref name="input"/> is neither <see langword="null"/> nor a
    /// <typeparamref name="TInput"/>.
    /// </remarks>
    public DialogSurface Create(object? input)
    {
        // A null input is let through and reaches the factory as default(TInput), which for a
        // value type is its zero value.
        if (input is not null && input is not TInput)
        {
            throw new ArgumentException(
                $"{typeof(TViewModel).Name} is registered as taking {typeof(TInput).Name}, " +
                $"and was opened with {input.GetType().Name}.",
                nameof(input));
        }

        // The type test above has passed, so this cast cannot fail; a null input is passed as
        // default(TInput), since unboxing null into a value type would throw.
        var viewModel = this.viewModelFactory(input is null ? default! : (TInput)input);
        var view = this.viewFactory();
        // Bound before the surface is returned, the same as the registration that takes no input.
        view.ViewModel = viewModel.Value;
        return new DialogSurface(viewModel.Value, view, viewModel);
    }
}
