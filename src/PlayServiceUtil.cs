/// <summary>
/// Maps integer codes to achievement state and type enums: state 0 is unlocked, 1 is revealed and
/// any other code is hidden; type 0 is standard and any other code is incremental.
/// </summary>
public static class PlayServiceUtil {
    public static GPAchievementState GetAchievementStateById(int code) {
        switch(code) {
            case 0:
            return GPAchievementState.STATE_UNLOCKED;
            case 1:
            return GPAchievementState.STATE_REVEALED;
            default:
            return GPAchievementState.STATE_HIDDEN;
        }
    }

    public static GPAchievementType GetAchievementTypeById(int code) {
        if(code == 0) {
            return GPAchievementType.TYPE_STANDARD;
        } else {
            return GPAchievementType.TYPE_INCREMENTAL;
        }
    }
}
