using System.Collections.Generic;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Visit;
using UnityEngine;

/// <summary>
/// This is the 'subject' to the friendsUi.
/// During a visit, this holds all the state and exposes the very few
/// actions that the player actually can perform.
/// </summary>
public interface IFriendsUiSubject
{
    /// <summary>
    /// OnJobDone also uses FriendVisitReturn, so its handlers receive the subject just like
    /// OnReturn handlers.
    /// </summary>
    event FriendVisitReturn OnReturn;
    event FriendVisitReturn OnJobDone;
    
    IFriend Friend { get; }
    int TotalJobs { get; }
    int JobsDone { get; }
    bool JobsDonePayed { get; }
    void PayedJobsDone();
    void GoBack(bool popupShown);
    void FocusJob();
    bool ViewOnly { get; }
}

/// <summary>
/// Internal to this assembly, unlike the public friend interfaces in this file.
/// </summary>
interface IFriendJobProvider
{
    IEnumerable<IFriendTask> GetPotentialFriendJobs();
}

public delegate void FriendJobDone(IFriendsUiSubject subject);
public delegate void FriendVisitReturn(IFriendsUiSubject subject);
