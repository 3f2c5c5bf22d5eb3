// Stand-in for the async helper package of the Unity project (GetAwaiter extensions), written for
// this project's callers: `await` on WaitForSeconds, WaitForEndOfFrame, WaitUntil and
// AsyncOperation continues inside the frame loop once the instruction is over (a routine run by
// the engine loop yields it), and `await` on a System.Diagnostics.Process continues on the main
// loop once the process has exited (the result is its exit code). Global namespace, as the
// program's files await these without a using line for them.
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

public static class EngineAwaitExtensions
{
    public static InstructionAwaiter GetAwaiter(this WaitForSeconds instruction) => new InstructionAwaiter(instruction);

    public static InstructionAwaiter GetAwaiter(this WaitForEndOfFrame instruction) => new InstructionAwaiter(instruction);

    public static InstructionAwaiter GetAwaiter(this WaitUntil instruction) => new InstructionAwaiter(instruction);

    public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation operation) => new AsyncOperationAwaiter(operation);

    public static ProcessAwaiter GetAwaiter(this Process process) => new ProcessAwaiter(process);

    /// <summary>Runs the action now when on the frame loop's thread, else queues it for the next frame.</summary>
    internal static void OnMainLoop(Action action)
    {
        if (EngineLoop.IsMainThread) action();
        else EngineLoop.Post(action);
    }
}

/// <summary>Waits for a yield instruction in a routine of the engine loop, then continues there.</summary>
public sealed class InstructionAwaiter : INotifyCompletion
{
    private readonly object instruction;
    private bool done;

    internal InstructionAwaiter(object instruction)
    {
        this.instruction = instruction;
    }

    public bool IsCompleted => done;

    public void OnCompleted(Action continuation)
    {
        EngineAwaitExtensions.OnMainLoop(() => EngineLoop.StartRoutine(Wait(continuation)));
    }

    private IEnumerator Wait(Action continuation)
    {
        yield return instruction;
        done = true;
        continuation();
    }

    public void GetResult()
    {
    }
}

/// <summary>Continues when the operation's `completed` event is raised on the main loop.</summary>
public sealed class AsyncOperationAwaiter : INotifyCompletion
{
    private readonly AsyncOperation operation;

    internal AsyncOperationAwaiter(AsyncOperation operation)
    {
        this.operation = operation ?? throw new ArgumentNullException(nameof(operation));
    }

    public bool IsCompleted => operation.isDone;

    public void OnCompleted(Action continuation)
    {
        EngineAwaitExtensions.OnMainLoop(() => operation.completed += _ => continuation());
    }

    public AsyncOperation GetResult() => operation;
}

/// <summary>Continues on the main loop once the process has exited; the result is the exit code.</summary>
public sealed class ProcessAwaiter : INotifyCompletion
{
    private readonly Process process;

    internal ProcessAwaiter(Process process)
    {
        this.process = process ?? throw new ArgumentNullException(nameof(process));
    }

    public bool IsCompleted => process.HasExited;

    public void OnCompleted(Action continuation)
    {
        EngineLoop.BeginWork();
        Task.Run(() => process.WaitForExit()).ContinueWith(_ =>
        {
            EngineLoop.Post(continuation);
            EngineLoop.EndWork();
        });
    }

    public int GetResult() => process.ExitCode;
}
