/*
 * Lists the stages a flow execution can be in, including failure.
 */
namespace BELLERIA.Runtime
{
    public enum FlowExecutionState
    {
        Initial,
        Started,
        Pending,
        Finished,
        Failed
    }
}
