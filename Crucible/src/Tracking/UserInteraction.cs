/*
 * Enumerations for the kinds of user interaction and their scoring policies.
 */
namespace Crucible.Tracking {
    public enum InteractionType {
        Unknown = 0,
        Choice,
        FillIn,
        Numeric,
    }

    public enum ScoringPolicy {
        Minimum,
        Maximum,
        Mean
    }
}
