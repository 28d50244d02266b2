/*
 * Status codes for client calls. AnalyticsResult has explicit values 0 to 33 with Success as 0,
 * while Response has a shorter list of outcomes with implicit values starting at 0.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Utils
{
    // Enum with status results
    public enum AnalyticsResult
    {
        /// <summary>
        /// Each value is set explicitly, so reordering members keeps their numbers; a new member
        /// needs a number not yet used.
        /// </summary>
        Success = 0,
        GenericError = 1,
        ArgumentError = 2,
        ServerNotSigned = 3,
        TAClientNotRunning = 4,
        NamedPipeBroken = 5,
        NegativeSessionDurationError = 6,
        FutureSessionStartNotAllowed = 7,
        ApplicationIsNotConnected = 8,
        ApplicationAlreadyConnectedInOtherPipe = 9,
        ApplicationPipeNotMatch = 10,
        ApplicationIsNotAuthorizedToConnect = 11,
        DataclassIsNotAuthorizedForThisApplication = 12,
        InvalidDataclassRegistration = 13,
        MalformedDataclass = 14,
        MalformedJson = 15,
        UnregisteredDataclass = 16,
        DataclassNotFollowRegisteredFormat = 17,
        NotRightAccessToWrite = 18,
        UnableToSetConsentForManagedDevice = 19,
        MalformedOrUnknownMessage = 20,
        UnknownDataclass = 21,
        RPCServerUnavailable = 22,
        ApplicationNotSigned = 23,
        QuotaExceeded = 24,
        MaxNumberOfClientConnectionsReached = 25,
        ErrorIODataclassRegistration = 26,
        InvalidDatetimeFormat = 27,
        DateTimeFieldIsRequired = 28,
        EnumTooLong = 29,
        StringTooLong = 30,
        StringTypeNotSpecified = 31,
        StringTypeInvalid = 32,
        RPCAccessDenied = 33
    }

    /// <summary>
    /// Values are implicit, so inserting or reordering members renumbers every member after the
    /// change.
    /// </summary>
    public enum Response
    {
        /// <summary>
        /// Success is 0 in both enums, but other same-named members differ: ServerNotSigned is 3 in
        /// AnalyticsResult and 4 here, and NamedPipeBroken is 5 there and 6 here.
        /// </summary>
        Success,
        Error,
        ApplicationNotSigned,
        ApplicationIsNotValid,
        ServerNotSigned,
        ClientNotSigned,
        NamedPipeBroken,
        ServerIsNotConnected,
        ClientIsNotConnected
    }
}
