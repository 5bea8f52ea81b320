/*
 * Contracts for testing a value of type T and reporting success.
 */
namespace Collapsing
{
    public interface IConditionResult
    {
        bool Success { get; }
    }

    public interface ICondition<T>
    {
        IConditionResult IsMet(T data);
    }
}
