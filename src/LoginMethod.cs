/// <summary>
/// Login methods; undefined comes first, so it is the default value.
/// </summary>
public enum LoginMethod
{
    undefined,
    deviceLogin,
    googleLogin
}
