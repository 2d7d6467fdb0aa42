/*
 * Stores the player's persistent state: stage progress by index, lives, flying cats, the
 * unlimited-lives flag and the timestamp lives regenerate from. ProfileController serializes the
 * whole object, private fields included. Lives regenerate one per 90 seconds up to the limit
 * whenever RecalculateRemainingLives or CanPlay runs, and those calls save the profile when lives
 * were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Profile
{
    private const double secondsToRegenerateNewLife = 90;

    private Dictionary<int, Stage> myProgress;

    private int livesRemaining;
    private int maxLivesLimit;
    private int flyingCatsAvailable;
    private DateTime lastTimeStamp;
    private bool hasUnlimitedLives;
    
    /// <summary>
    /// Seconds until the next life, set by RecalculateRemainingLives; 0 while lives are unlimited.
    /// </summary>
    public int timeleft = 0;

    public Dictionary<int, Stage> MyProgress
    {
        get
        {
            return myProgress;
        }
    }

    public bool HasUnlimitedLives
    {
        get
        {
            return hasUnlimitedLives;
        }
    }

    public int FlyingCatsAvailable
    {
        get
        {
            return flyingCatsAvailable;
        }
    }

    public int LivesRemaining
    {
        get
        {
            return livesRemaining;
        }
    }

    public void BuildEmptyProgress()
    {
        flyingCatsAvailable = 3;
        hasUnlimitedLives = false;
        livesRemaining = 10;
        maxLivesLimit = 10;
        lastTimeStamp = DateTime.Now;

        myProgress = new Dictionary<int, Stage>();
    }

    private int InfiniteLives() {
        livesRemaining = 99;
        timeleft = 0;
        return 99;
    }

    public int RecalculateRemainingLives()
    {
        if(hasUnlimitedLives) {
            return InfiniteLives();
        }

        // Validate if there is unlimited lives purchased but not registered
        if(Purchaser.HasUnlimitedLivesPaid() == true) {
            hasUnlimitedLives = true;
            return InfiniteLives();
        }

        DateTime currentTimeStamp = DateTime.Now;
        TimeSpan timeDiff = currentTimeStamp.Subtract(lastTimeStamp);
        double totalSeconds = timeDiff.TotalSeconds;

        // With 200 seconds elapsed: newLives is 2, secondsLeft 20 and timeleft 70.
        int newLives = (int) (totalSeconds / secondsToRegenerateNewLife);

        double secondsLeft = totalSeconds % secondsToRegenerateNewLife;
        timeleft = (int)(secondsToRegenerateNewLife - secondsLeft);

        if(newLives > 0)
        {
            livesRemaining = livesRemaining + newLives;
            // Capped, so 9 lives plus 2 regenerated gives 10.
            if(livesRemaining > maxLivesLimit)
            {
                livesRemaining = maxLivesLimit;
            }
            

            // Moving the stamp back by the 20-second remainder keeps partial progress toward the
            // next life; with no new life the stamp stays, so elapsed time keeps adding up.
            lastTimeStamp = currentTimeStamp.AddSeconds(-secondsLeft);

            ProfileController.SaveData(this);
        }

        return livesRemaining;
    }

    public bool CanPlay()
    {
        RecalculateRemainingLives();
        return livesRemaining > 0;
    }

    public bool CanInvokeFlyingCat()
    {
        return flyingCatsAvailable > 0;
    }

    public void RemoveALife()
    {
        // Has no lower bound; PlayManager only calls it after CanPlay succeeds.
        livesRemaining--;
        
    }

    public void AddOneLife()
    {
        livesRemaining++;
        
        if (livesRemaining > maxLivesLimit)
        {
            livesRemaining = maxLivesLimit;
        }
        
    }

    public void AddFlyingCats(int flyingCats)
    {
        flyingCatsAvailable = flyingCatsAvailable + flyingCats;
    }

    public void RemoveFlyingCat()
    {
        flyingCatsAvailable = flyingCatsAvailable - 1;
    }

    public void ClearStage(int stageIndex, int stars)
    {
        // Records the stars and finished flag on this stage and unlocks the next one, creating
        // either entry if missing.
        RetrieveStage(stageIndex)
            .Stars(stars)
            .Finished(true);

        RetrieveStage(stageIndex + 1)
            .Unlocked(true);
    }

    private Stage RetrieveStage(int index)
    {
        Stage myStage;
        // Missing indexes get a new Stage stored in the map, so this never returns null.
        if(!myProgress.TryGetValue(index, out myStage))
        {
            myStage = new Stage();
            
            myProgress[index] = myStage;
        }
        return myStage;
    }

    internal void ActiveUnlimitedLives()
    {
        hasUnlimitedLives = true;
    }
}
