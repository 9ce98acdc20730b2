/*
 * Holds the details of one pending game invitation along with a small queue of incoming invite
 * messages keyed by inviter. The queue methods lock on queueLock so they can be called from more
 * than one thread. It also keeps a poll timer that reports when 120 seconds have passed since it
 * was first checked. A single instance is created lazily through Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InvitationManager
{
    private string gameId = string.Empty;
    private string gType = "instant";
    private bool isPrivate = false;
    private string inviterName = string.Empty;
    private bool hasInvitation = false;
    private string cid = string.Empty;
    private string inviterPic = string.Empty;
    private bool jtp = false;

    #region PRIVATE_AND_PROTECTED_MEMEBERS

    protected object queueLock = new object();
    private Dictionary<string, InviteMsg> inviteQueue = new Dictionary<string, InviteMsg>();

    /// <summary>
    /// DateTime.MaxValue means "not started"; the next call to HasMigrationTimeoutExpired replaces
    /// it with the current time.
    /// </summary>
    private DateTime startPollTimer = DateTime.MaxValue; // If start value is maxtime, Time.now is earlier then default value and timediff become 0
    /// <summary>
    /// Poll interval in seconds; three times this value (360) is the upper bound after which the
    /// timer is treated as stale.
    /// </summary>
    private double pollTimeDiff = 120.0f;

    #endregion //PRIVATE_AND_PROTECTED_MEMBERS


    private static InvitationManager instance = null;
    

    public bool IsJumpTP
    {
        get { return jtp; }
        set { jtp = value; }
    }
    public string GameId
    {
        get { return gameId; }
        set { gameId = value; }
    }

    public string GType
    {
        get { return gType; }
        set { gType = value; }
    }

    public bool PrivateGame
    {
        get { return isPrivate; }
        set { isPrivate = value; }
    }

    public string Inviter
    {
        get { return inviterName; }
        set { inviterName = value; }
    }

    public bool HasInvitation
    {
        get { return hasInvitation; }
        set { hasInvitation = value; }
    }

    //Static members
    public static InvitationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InvitationManager();
            }
            return instance;
        }
    }

    public string CID
    {
        get { return cid; }
        set { cid = value; }
    }

    public string InviterPic
    {
        get { return inviterPic; }
        set { inviterPic = value; }
    }

    /// <summary>
    /// Queues are keyed by inviterId, so a second invite from the same inviter replaces the first.
    /// Once more than 20 entries are held (21 or more), the whole queue is dropped before the new
    /// invite is added.
    /// </summary>
    public void Enqueue(InviteMsg invite)
    {
        lock (queueLock)
        {
            if (inviteQueue.Count > 20)
                inviteQueue.Clear();
            if (inviteQueue.ContainsKey(invite.inviterId))
                inviteQueue[invite.inviterId] = invite;
            else
                inviteQueue.Add(invite.inviterId, invite);
        }
    }

    /// <summary>
    /// Removes and returns whichever entry the dictionary's key enumeration yields first, or null
    /// when the queue is empty. Peek returns that same entry without removing it.
    /// </summary>
    public InviteMsg Dequeue()
    {
        InviteMsg invite = null;
        lock (queueLock)
        {
            if (inviteQueue.Count > 0)
            {
                IEnumerator<string> e = inviteQueue.Keys.GetEnumerator();
                if (e.MoveNext())
                {
                    string i = e.Current;
                    inviteQueue.TryGetValue(i, out invite);
                    inviteQueue.Remove(i);
                }
            }
        }
        return invite;
    }

    public InviteMsg Peek()
    {
        InviteMsg invite = null;
        lock (queueLock)
        {
            if (inviteQueue.Count > 0)
            {
                IEnumerator<string> e = inviteQueue.Keys.GetEnumerator();
                if (e.MoveNext())
                {
                    string i = e.Current;
                    inviteQueue.TryGetValue(i, out invite);
                }

            }
        }
        return invite;
    }

    public bool HasInvites()
    {
        bool invites = false;
        lock (queueLock)
        {
            if (inviteQueue.Count > 0)
                invites = true;
        }

        return invites;
    }
    /// <summary>
    /// Starts the timer on the first call and returns true once at least 120 seconds have passed,
    /// then resets so the next call starts a fresh period. If more than 360 seconds have passed,
    /// the timer resets and the call returns false. For example, 130 seconds returns true, while
    /// 400 seconds resets the timer and returns false.
    /// </summary>
    public bool HasMigrationTimeoutExpired()
    {
        if (DateTime.MaxValue == startPollTimer)
        {
            Util.Log("Starting MigrationManager PlayerTimer for InvitationManager Reading");
            startPollTimer = DateTime.Now;
        }
        double timeDiff = (float)DateTime.Now.Subtract(startPollTimer).TotalSeconds;
        Util.Log("Timeout Diff : " + timeDiff);
        // 360 is the timeout set by Native code
        if (timeDiff > (pollTimeDiff * 3.0f))
        {
            startPollTimer = DateTime.MaxValue;
            timeDiff = 0.0f;
        }
        if (timeDiff >= pollTimeDiff)
        {
            startPollTimer = DateTime.MaxValue;
            return true;
        }
        else
        {
            return false;
        }
    }
}
