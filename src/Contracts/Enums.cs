/*
 * Exit codes that Main returns as the process result, the kinds of parametric run, and client
 * features.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum ExitCode
{
    SUCCESS = 0,
    /// <summary>
    /// An alias that has the same value as SUCCESS.
    /// </summary>
    Success = SUCCESS,
    FAILURE = 1,
    Prohibited = 2,
    BAD_COMMAND_LIN_ARGS = 3,
    GP_CONFLICT_LOGIN = 4,
    GP_CONFLICT_LAUNCH = 5,
    OPERATION_NOT_ALLOWED = 6,
}

public enum ParametricType
{
    Command_Line,
    LOGIN,
}

public enum Features
{
    Cart,
    CustomizedURIFormat,
}
