/*
 * Loads and saves the single Profile as a binary file under the app's persistent data path. The
 * first LoadData reads the file, or builds a default profile when none exists, and caches it;
 * later calls return that same object, so changes made by any caller are shared and SaveData
 * writes them.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class ProfileController
{
    private static Profile profileLoaded;

    private static string FilePath() {
        return Application.persistentDataPath + "/legatuno.dat";
    }

    public static void SaveData(Profile myProfile)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(FilePath());

        bf.Serialize(file, myProfile);
        file.Close();
    }

    public static Profile LoadData()
    {
        if(profileLoaded != null)
        {
            return profileLoaded;
        }

        Profile localProfile;
        if(File.Exists(FilePath()))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(FilePath(), FileMode.Open))
            {
                localProfile = (Profile)bf.Deserialize(file);
            }
        }
        else
        {
            // A new default profile is only cached here; nothing reaches disk until SaveData.
            localProfile = new Profile();
            localProfile.BuildEmptyProgress();
        }

        profileLoaded = localProfile;
        return localProfile;
    }

    public static void RenewData()
    {
        Profile localProfile = new Profile();
        localProfile.BuildEmptyProgress();

        profileLoaded = localProfile;

        SaveData(localProfile);
    }
}
