using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProfileTests
{
    [Fact]
    public void ProfileIsSavedToTheFileAndReadBackByAFreshLoad()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        typeof(ProfileController).GetField("profileLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Profile profile = ProfileController.LoadData();
        profile.ClearStage(1, 2);
        profile.RemoveALife();
        profile.AddFlyingCats(5);
        ProfileController.SaveData(profile);
        typeof(ProfileController).GetField("profileLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        Profile loaded = ProfileController.LoadData();

        Assert.NotSame(profile, loaded);
        Assert.Equal(2, loaded.MyProgress[1].StarsCount());
        Assert.True(loaded.MyProgress[2].IsUnlocked());
        Assert.Equal(9, loaded.LivesRemaining);
        Assert.Equal(8, loaded.FlyingCatsAvailable);
    }
}
