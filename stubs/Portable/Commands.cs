// Stand-in for MvvmCross's commands (MvvmCross.Commands): sync and async ICommand implementations.
using System.Windows.Input;

namespace MvvmCross.Commands;

public interface IMvxCommand : ICommand
{
    void Execute();
    bool CanExecute();
    void RaiseCanExecuteChanged();
}

public interface IMvxCommand<T> : IMvxCommand
{
    void Execute(T parameter);
    bool CanExecute(T parameter);
}

public interface IMvxAsyncCommand : IMvxCommand
{
    Task ExecuteAsync(object parameter = null);
}

public interface IMvxAsyncCommand<T> : IMvxCommand<T>
{
    Task ExecuteAsync(T parameter);
}

/// <summary>Shared plumbing: CanExecuteChanged, and the cast of ICommand's object parameter.</summary>
public abstract class MvxCommandBase
{
    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    protected static T Cast<T>(object parameter) => parameter == null ? default : (T)parameter;

    /// <summary>Starts the task without waiting; a failure is logged as one line and not rethrown.</summary>
    protected static async void FireAndForget(Func<Task> run)
    {
        try { await run(); }
        catch (Exception ex) { Console.Error.WriteLine("log: unhandled " + ex.ToString().ReplaceLineEndings(" | ")); }
    }
}

public class MvxCommand : MvxCommandBase, IMvxCommand
{
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;

    public MvxCommand(Action execute, Func<bool> canExecute = null) => (_execute, _canExecute) = (execute, canExecute);

    public bool CanExecute() => _canExecute?.Invoke() ?? true;
    public void Execute() { if (CanExecute()) _execute(); }
    bool ICommand.CanExecute(object parameter) => CanExecute();
    void ICommand.Execute(object parameter) => Execute();
}

public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
{
    private readonly Action<T> _execute;
    private readonly Func<T, bool> _canExecute;

    public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null) => (_execute, _canExecute) = (execute, canExecute);

    public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;
    public void Execute(T parameter) { if (CanExecute(parameter)) _execute(parameter); }
    public bool CanExecute() => CanExecute(default(T));
    public void Execute() => Execute(default(T));
    bool ICommand.CanExecute(object parameter) => CanExecute(Cast<T>(parameter));
    void ICommand.Execute(object parameter) => Execute(Cast<T>(parameter));
}

/// <summary>
/// Unlike MvvmCross's MvxAsyncCommand, this one has no IsRunning, no Cancel and no guard against
/// concurrent runs, so CanExecute stays true while a run is in progress.
/// </summary>
public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
{
    private readonly Func<Task> _execute;
    private readonly Func<bool> _canExecute;

    public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null) => (_execute, _canExecute) = (execute, canExecute);

    public bool CanExecute() => _canExecute?.Invoke() ?? true;
    public Task ExecuteAsync(object parameter = null) => CanExecute() ? _execute() : Task.CompletedTask;
    public void Execute() => FireAndForget(() => ExecuteAsync());
    bool ICommand.CanExecute(object parameter) => CanExecute();
    void ICommand.Execute(object parameter) => Execute();
}

public class MvxAsyncCommand<T> : MvxCommandBase, IMvxAsyncCommand<T>
{
    private readonly Func<T, Task> _execute;
    private readonly Func<T, bool> _canExecute;

    public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null) => (_execute, _canExecute) = (execute, canExecute);

    public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;
    public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? _execute(parameter) : Task.CompletedTask;
    public void Execute(T parameter) => FireAndForget(() => ExecuteAsync(parameter));
    public bool CanExecute() => CanExecute(default(T));
    public void Execute() => Execute(default(T));
    bool ICommand.CanExecute(object parameter) => CanExecute(Cast<T>(parameter));
    void ICommand.Execute(object parameter) => Execute(Cast<T>(parameter));
}
