/*
 * Classifies a recovery failure as retryable, authentication-related or non-retryable.
 */
namespace CYTEREN.Domain.Services.Common;

public enum RecoveryFailureKind
{
    Retryable,
    Auth,
    NonRetryable,
}
