namespace AgricultureApp
{
    /// <summary>
    /// Outcome of a backend call, carried in Request.error; Success is the only outcome with a
    /// response payload.
    /// </summary>
    public enum Error
    {
        Success,
        Failed,
        AuthError,
        CommError,
        Conflict,
        NotFound
    }
}
