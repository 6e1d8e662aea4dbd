/*
 * User activity kinds. The values skip 3, so 3 names no member and Enum.IsDefined returns false
 * for it.
 */
namespace VelbeMex.Enums
{ 
    public enum UserActivityType
    {
        UserCreation = 1,
        UserDeletion = 2,
        UserConfigUpdate_ProfileInfo = 4,
        UserConfigUpdate_InfoPage = 5,
        UserLogin = 6,
        UserLogout = 7,
        UserChangePassword = 8,
    }
}
