/*
 * Defines a detailed nine-value payment state and a separate, coarser two-value payment status.
 */
namespace AgricultureApp
{
    public enum PaymentState
    {
        Initialised,
        InProgress,
        Cancelled,
        Authorised,
        Declined,
        Expired,
        Abandoned,
        Error,
        Completed
    }

    public enum PaymentStatus
    {
        Init,
        Complete
    }
}
