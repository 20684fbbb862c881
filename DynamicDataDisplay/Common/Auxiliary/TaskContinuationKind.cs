using System;

namespace Microsoft.Research.DynamicDataDisplay.Common.Auxiliary
{
    // Summary:
    //     Specifies the continuation kind for continuations that are queued when the
    //     antecedent finishes.
    [Serializable]
    [Flags]
    public enum TaskContinuationKind
    {
        // Summary:
        //     Specifies that the continuation be scheduled after the antecedent runs to completion.
        OnCompletedSuccessfully = 0,
        // Summary:
        //     Specifies that the continuation be scheduled when the antecedent throws an
        //     unhandled exception.
        OnFailed = 1,
        // Summary:
        //     Specifies that the continuation be scheduled if the antecedent was cancelled.
        OnAborted = 2,
        // Summary:
        //     Specifies that the continuation be scheduled after the antecedent runs to
        //     completion regardless of final state.
        OnAny = 3,
    }
}
