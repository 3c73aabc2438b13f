/*
 * Keeps a persisted list of sent invites and holds each matching invitable friend's Invited flag
 * on until that invite is older than the configured timeout. The constructor loads saved invites,
 * drops expired ones, marks the rest and starts a single timer coroutine on the manager. When the
 * timer ends it expires old invites and schedules the next timer. Logging new invites saves the
 * list to PlayerPrefs and reloads it, so memory and storage match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Core.InitData;
using UnityEngine;

using System.Linq;
namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Stores sent invites in PlayerPrefs so invitable friends stay marked as invited until
    /// InvitationTimeout seconds pass, including across restarts.
    /// </summary>
    public class InvitationLog
    {
        
        /// <summary>
        /// Used both to find items by name and to run coroutines, since this class is not a
        /// MonoBehaviour.
        /// </summary>
        private readonly FacebookFriendsManager _manager;
        /// <summary>
        /// True while a Wait coroutine is pending, so only one removal timer runs at a time.
        /// </summary>
        private bool corutineRunning;
        private TimeSpan invitationTimeout;

        [Serializable]
        public class Invitation
        {            
            public string[] Names;
            [SerializeField]
            private string serializedDate;

            /// <summary>
            /// Stored as text in the invariant culture's format, so a culture change between save
            /// and load reads the same date; text that can't be read gives DateTime.MinValue, an
            /// expired invitation.
            /// </summary>
            public DateTime invitationTime
            {
                get
                {
                    DateTime time;
                    DateTime.TryParse(serializedDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
                    return time;
                }
                set
                {
                    // The invariant general format keeps whole seconds only, so fractions of a
                    // second are lost on save.
                    serializedDate = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        [Serializable]
        public class InvitationContainer
        {
            public List<Invitation> invitations;
        }

        /// <summary>
        /// Kept in the order invites were added; ScheduleNextRemoval treats the first entry as the
        /// next to expire.
        /// </summary>
        private List<Invitation> invitations = new List<Invitation>();

        public InvitationLog(FacebookFriendsManager manager)
        {
            _manager = manager;
            var config = InitDataManager.instance.initData.GameConfig;

            // InvitationTimeout is read as seconds, so a value of 86400 keeps an invite marked for
            // one day.
            invitationTimeout = TimeSpan.FromSeconds(config.InvitationTimeout);
            Load();
            TryRemoveOld();
            foreach (var invitation in invitations)
            {
                
                foreach (var name in invitation.Names)
                {
                    
                    // Matching is by display name; with duplicate names only the first matching
                    // item is marked.
                    var item = _manager.InvitableFriendItems.FirstOrDefault(s => s.Name == name);
                    if (item != null)
                        item.Invited = true;
                    else
                        Debug.Log("user not found " + name);
                }
            }
            ScheduleNextRemoval();
        }

        private void TryRemoveOld()
        {
            if (invitations.Any())
            {
                var now = DateTime.UtcNow;
                // An invite expires when its time plus the timeout is before now; with a one-hour
                // timeout, an invite from 10:00 expires after 11:00.
                var old = invitations.Where(s => s.invitationTime + invitationTimeout < now).ToList();
                if (old.Count == 0)
                    return;
                foreach (var invitation in old)
                {
                    
                    foreach (var name in invitation.Names)
                    {
                        
                        var item = _manager.InvitableFriendItems.FirstOrDefault(s => s.Name == name);
                        if (item != null)
                            item.Invited = false;
                        else
                            Debug.Log("user not found " + name);
                    }

                    // Removing inside this loop is allowed because old is a separate list made by
                    // ToList.
                    invitations.Remove(invitation);
                }
                // Saves only when at least one invite was removed.
                Save();
            }
        }

        private void ScheduleNextRemoval()
        {
            if (!corutineRunning)
            {
                var first = invitations.FirstOrDefault();
                if (first == null)
                    return;
                // With a one-hour timeout and the first invite made 50 minutes ago, timeLeft is 10
                // minutes; it is negative once that invite has expired.
                var timeLeft = first.invitationTime + invitationTimeout - DateTime.UtcNow;
                _manager.StartCoroutine(Wait((float)timeLeft.TotalSeconds));
            }
        }

        IEnumerator Wait(float seconds)
        {
            corutineRunning = true;
            // The extra 15 seconds makes sure the first invite is past expiry when TryRemoveOld
            // compares; 600 seconds left gives a 615-second wait.
            yield return new WaitForSecondsRealtime(seconds + 15);
            // Cleared before the reschedule so ScheduleNextRemoval can start a new timer.
            corutineRunning = false;
            TryRemoveOld();
            Save();
            ScheduleNextRemoval();
        }

        public void LogInvitation(FriendItem friend)
        {
            
            // Each invite gets its own entry with one name and the current UTC time.
            invitations.Add(new Invitation
            {
                Names = new[] {friend.Name},
                invitationTime = DateTime.UtcNow
            });
            Save();
            ScheduleNextRemoval();
            // Reloading replaces the list with the deserialized copy of what was just saved.
            Load();
        }

        internal void LogInvitation(List<FriendItem> list)
        {
            foreach (var friend in list)
            {
                invitations.Add(new Invitation
                {
                    Names = new[] {friend.Name},
                    invitationTime = DateTime.UtcNow
                });
            }
            
            Save();
            ScheduleNextRemoval();
            Load();
        }

        private void Save()
        {
            // JsonUtility writes Names and the private serializedDate because it carries
            // SerializeField; the invitationTime property itself is not written.
            var json = JsonUtility.ToJson(new InvitationContainer
            {
                invitations = invitations
            });
            PlayerPrefs.SetString("FB_INVITATIONS", json);
            PlayerPrefs.Save();
        }

        private void Load()
        {
            // A missing key returns the empty default, which leaves the current list unchanged.
            var json = PlayerPrefs.GetString("FB_INVITATIONS", string.Empty);
            if (json != string.Empty)
            {
                // Unreadable JSON throws; the exception is swallowed, and the current list is
                // kept.
                try
                {
                    var container = JsonUtility.FromJson<InvitationContainer>(json);
                    if (container != null)
                        invitations = container.invitations;
                }
                catch (Exception)
                {
                }
            }

            // Ensures callers never see a null list, even if the stored container held none.
            if (invitations == null)
                invitations = new List<Invitation>();
        }
    }
}
