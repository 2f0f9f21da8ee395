namespace WWTransform
{
    /// <summary>
    /// Exit codes of wwtransform.exe
    /// </summary>
    enum ExitCodes
    {
        EXIT_SUCCESS = 0,
        EXIT_NOT_ENOUGH_ARGS = 1,
        EXIT_TRANSFORM_FAILURE = 2,
    }
}
