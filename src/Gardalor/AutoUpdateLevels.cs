/*
 * Update levels ordered by scope, numbered 0 to 2 to match the digits in their names.
 */
namespace Gardalor {
    public enum AutoUpdateLevels {
        Level0_NoUpdateNeeded,
        Level1_OnlyFiles,
        Level2_FilesAndPackages,
    }
}
