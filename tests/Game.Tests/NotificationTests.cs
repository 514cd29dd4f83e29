/*
 * Tests local notifications through the NotificationManager found after loading the Title scene,
 * with NotificationStandIn recording what is scheduled, shown and badged. Launch loads the scene
 * and registers two named notifications, so each test can schedule by name. It is called again
 * after Relaunch so the new manager has the same two entries. The tests check three things:
 * consent survives a relaunch, scheduling without consent returns 0 and records nothing, and a
 * notification that fires while the app is paused raises the badge, which resuming clears.
 */
using System.Linq;
using JalraTra.Core.Notifications;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Local notifications: the player's consent, scheduling by name, cancelling, the badge.</summary>
    public class NotificationTests : HubWorld
    {
        static NotificationManager Launch()
        {
            SceneLoader.Instance.LoadScene("Title");
            Loaded("Title");
            NotificationManager notifications = Object.FindObjectOfType<NotificationManager>(); // the managers' scene holds it
            // ScheduleNotification looks a notification up by Name and sends its Message, which
            // the first test reads back from NotificationStandIn.
            notifications.LocalNotifications.Add(new NotificationManager.Notification { Name = "Comeback", Message = "The train is waiting!" });
            notifications.LocalNotifications.Add(new NotificationManager.Notification { Name = "Coins", Message = "Free coins!" });
            return notifications;
        }

        [Fact]
        public void ConsentIsKept_ANamedNotificationShowsOnTheBadge_ComingBackClearsIt()
        {
            // Consent is set on the first launch's manager; after Relaunch the new manager must
            // still report Authorized.
            Launch().Authorized = true;
            Relaunch();
            NotificationManager notifications = Launch();
            Assert.True(notifications.Authorized);

            int id = notifications.ScheduleNotification("Comeback", 3600);
            NotificationStandIn.Notification scheduled = NotificationStandIn.Scheduled.Single();
            Assert.Equal(id, scheduled.Id);
            Assert.Equal("The train is waiting!", scheduled.Message);
            // The app is paused before the hour elapses, so the notification is shown while in the
            // background and the badge reads 1.
            Engine.SendToAll("OnApplicationPause", true);
            NotificationStandIn.Elapse(3600);
            Assert.Equal(1, NotificationStandIn.Badge);
            Assert.Equal("Comeback", NotificationStandIn.Shown.Single().Name);

            Engine.SendToAll("OnApplicationPause", false);
            Assert.Equal(0, NotificationStandIn.Badge);
        }

        [Fact]
        public void WithoutConsentNothingIsScheduled_OneOrAllCanBeCancelled()
        {
            NotificationManager notifications = Launch();
            Assert.False(notifications.Authorized);
            // Without consent ScheduleNotification returns 0 as its id and
            // NotificationStandIn.Scheduled stays empty.
            Assert.Equal(0, notifications.ScheduleNotification("Comeback", 60));
            Assert.Empty(NotificationStandIn.Scheduled);

            notifications.Authorized = true;
            int comeback = notifications.ScheduleNotification("Comeback", 60);
            notifications.ScheduleNotification("Coins", 120);
            // Cancelling by the returned id removes only that notification;
            // CancelAllLocalNotifications then clears the rest.
            notifications.CancelNotification(comeback);
            Assert.Equal("Coins", NotificationStandIn.Scheduled.Single().Name);
            notifications.CancelAllLocalNotifications();
            Assert.Empty(NotificationStandIn.Scheduled);
        }
    }
}
