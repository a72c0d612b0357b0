/*
 * Holds the VIP state that LoginManager fills from server replies and keeps the login account in
 * PlayerPrefs under a fixed key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainManager : MonoBehaviour
{
    // Saved Local Data - Key
    public const string c_UserAccount = "UserAccount";
    public const string c_UserPassword = "UserPassword";

    /// <summary>
    /// Null until LoginManager handles a VIP reply.
    /// </summary>
    public static VIPData s_VIPData = null;             // VIP state

    void Start()
    {

    }

    // Use it to save login UserName - Phone Number
    public static void SaveUserAccount(string _account)
    {
        PlayerPrefs.SetString(c_UserAccount, _account);
    }

    // Use it to get login UserName - Phone Number
    public static string GetSavedUserAccount()
    {
        return PlayerPrefs.GetString(c_UserAccount);
    }
}
