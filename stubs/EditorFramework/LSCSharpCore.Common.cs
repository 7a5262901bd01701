// Stand-in for the toolkit: LSCSharpCore.Common, the result type of the import pipeline.
namespace LSCSharpCore.Common
{
    public enum EResult
    {
        Ok,
        Fail,
    }

    public interface IResult
    {
        EResult Status { get; }

        string Message { get; }

        bool Is(EResult status);
    }

    public interface IResult<out T> : IResult
    {
        T Value { get; }
    }

    public static class Result
    {
        public static IResult Ok() => new Result<object>(EResult.Ok, null, string.Empty);

        public static IResult<T> Ok<T>(T value) => new Result<T>(EResult.Ok, value, string.Empty);

        public static IResult Fail(string message) => new Result<object>(EResult.Fail, null, message);

        public static IResult<T> Fail<T>(string message) => new Result<T>(EResult.Fail, default, message);

        public static IResult<T> Propagate<T>(IResult result) => new Result<T>(result.Status, default, result.Message);

        public static IResult<TOut> Bind<TIn, TOut>(this IResult<TIn> result, Func<TIn, IResult<TOut>> next)
        {
            return result.Is(EResult.Ok) ? next(result.Value) : Propagate<TOut>(result);
        }
    }

    public sealed class Result<T> : IResult<T>
    {
        public Result(EResult status, T value, string message)
        {
            Status = status;
            Value = value;
            Message = message;
        }

        public EResult Status { get; }

        public T Value { get; }

        public string Message { get; }

        public bool Is(EResult status) => Status == status;
    }
}
