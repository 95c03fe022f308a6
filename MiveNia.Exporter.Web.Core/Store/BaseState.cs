namespace MiveNia.Exporter.Web.Core.Store;

/// <summary>
/// Common fields of every feature state: whether a first load finished, whether one is running,
/// and the last failure.
/// </summary>
public record BaseState
{
    public bool Initialized { get; init; }
    public bool Loading { get; init; }
    public Exception Exception { get; init; }
    public string Message { get; init; }
}

/// <summary>
/// A feature state that holds a list of items.
/// </summary>
public record CollectionState<T> : BaseState
{
    public List<T> Items { get; init; } = new();
}

/// <summary>
/// Base of every failure action; the app's Effects class shows its Message in an error snackbar.
/// </summary>
public record FailureAction
{
    public Exception Exception { get; init; }
    public string Message { get; init; }
}

/// <summary>
/// Base of the actions that deliver a loaded list.
/// </summary>
public record ListSuccessAction<T>
{
    public IEnumerable<T> Items { get; init; } = Enumerable.Empty<T>();
}
