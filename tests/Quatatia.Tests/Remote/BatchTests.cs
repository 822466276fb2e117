/*
 * Executes three commands against a running server and checks that each gets its own result. The
 * first two only land in the lazy batch. UpdateParkSimulationCommand makes a batch pending, and
 * RunUntil then drives frames until the server has answered. After that, the notifications, the
 * payment failure and the simulation message are checked one by one.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Commands;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.Batches;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Remote
{
    // Commands executed as the game executes them: collected in the lazy batch, sent together by
    // the next instant one, and told one by one how the server took them.
    [Collection(StaticState.Name)]
    public class BatchTests
    {
        [Fact]
        public void EachActionOfABatchLearnsItsOwnResult()
        {
            using (var game = new GameServices(withServer: true))
            {
                var bus = game.Get<IMessageBus>();
                var batches = game.Get<IBatchManager>();
                GetNotificationsResponse notifications = null;
                game.Get<UserService>().OnGetNotificationsComplete = r => notifications = r;
                var simulated = new List<ParkBackendSimulationMessage>();
                bus.Subscribe<ParkBackendSimulationMessage>(simulated.Add);
                var errors = new List<string>();
                // Failed commands show up as error lines of the Unity log, which this handler
                // collects while the batch runs.
                Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
                Application.logMessageReceived += onLog;
                try
                {
                    new GetNotificationCommand().Execute();
                    // The stand-in refuses real-money payments.
                    new FetchPaymentCommand(new VOUserPayment { Id = "payment_1" }, null).Execute();
                    Assert.Equal(2, batches.LazyBatch.Entries.Count);
                    // Two queued lazy commands on their own leave nothing pending.
                    Assert.False(batches.BatchesPending);

                    new UpdateParkSimulationCommand(new ParkState { LastSimUpdate = DateTime.UtcNow }).Execute();
                    Assert.True(batches.BatchesPending);
                    // The lazy entries travel with this instant command, so waiting for it also
                    // waits for their answers.
                    game.RunUntil(() => !batches.BatchesPending);
                }
                finally
                {
                    // The handler is removed in finally because logMessageReceived is static and
                    // would keep collecting in later tests if an assert threw.
                    Application.logMessageReceived -= onLog;
                }

                Assert.NotNull(notifications);
                // Only the payment failed; the other two commands of the same batch still reached
                // their results.
                Assert.Contains("[Commands]Command 'fetchPayment' failed", errors);
                Assert.DoesNotContain(errors, e => e.Contains("'getNotifications' failed") || e.Contains("'updateParkSimulation' failed"));
                Assert.Single(simulated);
                Assert.NotNull(game.Server.State.Park["last_sim_update"]);
            }
        }
    }
}
