/*
 * Response result codes. Ok, at 0, is the default, and ConnectionError through UnknownError take 1
 * to 10 in order.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.MessengerBotIntegration.Responses
{
    public enum ResultStatus
    {
        Ok                        = 0,
        ConnectionError           = 1,
        DataConflict              = 2,
        DataForbidden             = 3,
        ServerError               = 4,
        ResourceNotFound          = 5,
        DataNotModified           = 6,
        BadRequestData            = 7,
        ConditionsFailed          = 8,
        AuthorizationFailed       = 9,
        UnknownError              = 10,
    }
}
