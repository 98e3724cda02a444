namespace Ixdalor
{
    /// <summary>
    /// Describes the possible errors returned by the Bank when APIs are called.
    /// </summary>
    public enum BankError
    {
        /// <summary>
        /// A call was to initiated to the bank that would have resulted in an incorrect state transition.
        /// </summary>
        InvalidStateTransition = 40001,

        /// <summary>
        /// Developer specific error indicating that the desired transaction is dead, and can no longer be acted upon.
        /// </summary>
        DeadTransaction = 40002,

        /// <summary>
        /// Error that occured during calls to GetItem
        /// </summary>
        GetItemFail = 40003,

        /// <summary>
        /// Error that occured during calls to Purchase
        /// </summary>
        PurchaseFail = 40004,

        /// <summary>
        /// Error that occured during calls to Credit
        /// </summary>
        CreditFail = 40005,

        /// <summary>
        /// There is already a transaction open, please close that transaction before opening another.
        /// </summary>
        TransactionAlreadyOpen = 40006,

        /// <summary>
        /// Error that occured during calls to ProcessPurchase/ProcessCredit (N.B. not complete)
        /// </summary>
        ProcessFail = 40007,

        /// <summary>
        /// Error due to invalid or expired login
        /// </summary>
        InvalidCredentials = 40008,

        /// <summary>
        /// An unknown error occurred
        /// </summary>
        UnkownError = 40009,

        /// <summary>
        /// User cancelled the purchase, no funds will be collected.
        /// </summary>
        PaymentCancelled = 40010,

        /// <summary>
        /// Invalid payment type was used in purchase flow
        /// </summary>
        PaymentInvalid = 40011,

        /// <summary>
        /// Payment type used in purchase is not allowed
        /// </summary>
        PaymentNotAllowed = 40012
    };
}
