/*
 * Test scene script that registers the NewsLetterModule on the same GameObject, fills it with one
 * hard-coded news group and opens the newsfeed. Awake runs before Start, so the module is
 * registered and holds the news before OpenNewsfeed builds the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter;
using Alvario.Modules.NewsLetter.Model;

namespace Alvario.Modules.NewsLetter.Example
{
    public class NewsLetterModuleTest : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Held through its interface and found by GetComponent in Awake, so a NewsLetterModule
        /// must sit on the same GameObject.
        /// </summary>
        private INewsLetterModule _newsLetterModule;

        /// <summary>
        /// One group with three pages that differ only in image, layout group and priority 1 to 3,
        /// the value NewsPage.CompareTo orders by. The group is unfetched with FetchAfterReading
        /// true, so PopupOnClickClose reports it, while the pages are already fetched and not
        /// marked to refetch, so they are skipped.
        /// </summary>
        private readonly ICollection<INewsGroupData> _newsEntities = new List<INewsGroupData>
        {
            new NewsGroupData
            {
                AlreadyFetched = false,
                CategoryId = "pach_21_09",
                FetchAfterReading = true,
                Title = "Patch news",
                NewsEntities = new List<INewsEntityData>
                {
                    new NewsPage
                    {
                        // Each page's StartTime and EndTime are today minus and plus two days, a
                        // four-day window that contains the current day whenever the test runs.
                        AlreadyFetched = true,
                        FetchAfterReading = false,
                        Descriptions = new List<string>
                        {
                            "Neue Nachrichten sind etwas schönes. Wir haben so viel verändert. Es gibt neue Items und neue Gebäude. " +
                            "Die Bedienung wurde erleichert und viele Fehler behoben."
                        },
                        StartTime = DateTime.Today - TimeSpan.FromDays(2),
                        EndTime = DateTime.Today + TimeSpan.FromDays(2),
                        Titles = new List<string>
                        {
                            "Achtung, Neuigkeiten!"
                        },
                        Images = new List<string>
                        {
                            "https://media.example/img/game_media/261/ss_1.jpg"
                        },
                        LayoutGroup = "Layout_A",
                        Links = new List<string>
                        {
                            "payment"
                        },
                        Priority = 1
                    },
                    new NewsPage
                    {
                        AlreadyFetched = true,
                        FetchAfterReading = false,
                        Descriptions = new List<string>
                        {
                            "Neue Nachrichten sind etwas schönes. Wir haben so viel verändert. Es gibt neue Items und neue Gebäude. " +
                            "Die Bedienung wurde erleichert und viele Fehler behoben."
                        },
                        StartTime = DateTime.Today - TimeSpan.FromDays(2),
                        EndTime = DateTime.Today + TimeSpan.FromDays(2),
                        Titles = new List<string>
                        {
                            "Achtung, Neuigkeiten!"
                        },
                        Images = new List<string>
                        {
                            "https://media.example/img/game_media/261/ss_3.jpg"
                        },
                        LayoutGroup = "Layout_A",
                        Links = new List<string>
                        {
                            "payment"
                        },
                        Priority = 2
                    },
                    new NewsPage
                    {
                        AlreadyFetched = true,
                        FetchAfterReading = false,
                        Descriptions = new List<string>
                        {
                            "Neue Nachrichten sind etwas schönes. Wir haben so viel verändert. Es gibt neue Items und neue Gebäude. " +
                                "Die Bedienung wurde erleichert und viele Fehler behoben."
                        },
                        StartTime = DateTime.Today - TimeSpan.FromDays(2),
                        EndTime = DateTime.Today + TimeSpan.FromDays(2),
                        Titles = new List<string>
                        {
                            "Achtung, Neuigkeiten!"
                        },
                        Images = new List<string>
                        {
                            "https://media.example/img/game_media/120/ss_1.jpg"
                        },
                        LayoutGroup = "Layout_B",
                        Links = new List<string>
                        {
                            "payment"
                        },
                        Priority = 3
                    },
                }
            }
        };
        #endregion

        #region Unity

        /// <summary>
        /// AddNews writes to NewsFeedData, which only OnRegister creates, so the module must be
        /// registered before any news is added.
        /// </summary>
        private void Awake()
        {
            //get module
            _newsLetterModule = GetComponent<NewsLetterModule>();

            //register module
            ModuleManager.RegisterModule(_newsLetterModule);

            //add news for test
            _newsLetterModule.AddMultipleNews(_newsEntities);
        }

        /// <summary>
        /// Start runs after every Awake, so the popup opens with the test news already added.
        /// </summary>
        private void Start()
        {
            //open the newsfeed
            _newsLetterModule.OpenNewsfeed();
        }
        #endregion
    }
}
