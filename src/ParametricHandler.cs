/*
 * Base for a singly linked chain of handlers. Invoke runs this handler's Handle and, when that
 * returns null, passes the same input to the next handler. The first non-null exit code wins, and
 * a chain with no decision gives null.
 */
using System;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric;

internal abstract class ParametricHandler<T>
{
    private ParametricHandler<T> then;

    /// <summary>
    /// Init the next handler.
    /// </summary>
    /// <returns>The next handler, that is <paramref name="then"/> itself.</returns>
    public ParametricHandler<T> Then(ParametricHandler<T> then)
    {
        this.then = then;
        return then;
    }

    /// <summary>
    /// Links this handler after leader, replacing leader's existing successor, and returns leader
    /// rather than this.
    /// </summary>
    public ParametricHandler<T> Follow(ParametricHandler<T> leader)
    {
        leader.then = this;
        return leader;
    }

    public ExitCode? Invoke(T options)
    {
        var result = Handle(options);
        return !result.HasValue ? this.then?.Invoke(options) : result;
    }

    protected void OutputError(ILogger logger, string error)
    {
        System.Console.WriteLine(error);
        logger.LogError(error);
    }

    protected void OutputWarning(ILogger logger, string warning)
    {
        System.Console.WriteLine(warning);
        logger.LogWarning(warning);
    }

    private protected abstract ExitCode? Handle(T options);
}
