namespace Ixdalor
{
    /// <summary>
    /// This enum decribes the possible errors thrown by the Platform Analytics Service
    /// </summary>
    public enum AnalyticsServerError
    {
        /// <summary>
        /// Platform analytics servers did not respond with a valid JSON document.
        /// </summary>
        InvalidResponse = 30001,

        /// <summary>
        /// Event was not validated successfully.
        /// </summary>
        EventRejected = 30002,

        /// <summary>
        /// Event size exceeded 32 KB.
        /// </summary>
        EventSizeTooLarge = 30003,

        /// <summary>
        /// Some event properties exceeded 4 KB.
        /// </summary>
        EventPropertySizeTooLarge = 30004,

        /// <summary>
        /// Event contained an invalid array.
        /// </summary>
        EventContainsInvalidArray = 30005
    };
}
