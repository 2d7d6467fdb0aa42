/*
 * Serializable progress record for one stage: unlock and finish flags plus a best star count, set
 * through chained methods that return the same instance.
 */
using UnityEngine;

[System.Serializable]
public class Stage {
    private bool _unlocked;
    private bool _finished;
    private int _stars;

    public Stage Unlocked(bool unlocked)
    {
        _unlocked = unlocked;
        return this;
    }

    public Stage Finished(bool finished)
    {
        _finished = finished;
        return this;
    }

    public Stage Stars(int stars)
    {
        // Keeps only the highest value: a stored 2 stays 2 after Stars(1) and becomes 3 after
        // Stars(3).
        if (stars > _stars)
        {
            _stars = stars;
        }
        return this;
    }

    public bool IsUnlocked()
    {
        return _unlocked;
    }

    public bool IsFinished()
    {
        return _finished;
    }

    public int StarsCount()
    {
        return _stars;
    }
}
