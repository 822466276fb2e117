/*
 * All panels live in _infos, open or hidden. Find prunes destroyed ones and matches by exact type
 * and entity. OnShow updates an open panel in place. It reopens a hidden one, or creates one. Then
 * it hides other entities' panels and runs, in order: activation, Init, config and Show. OnHide
 * either hides, keeping the panel for reuse, or destroys it. Forget lets a panel drop itself from
 * the list; OnShow checks membership after Init for that reason. Instance exposes the last manager
 * constructed, for visibility queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Resource;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Info
{
    // Opens the ingame info panels asked for by ShowIngameInfoMessage and closes them on
    // HideIngameInfoMessage. A panel is made once per type and entity, from the prefab repository's
    // entry of the type name or Resources "Prefabs/UI/IngameInfos/<type name>", under the "UI -
    // Infos" canvas. Opening a panel closes the open ones of other entities, except forced ones and,
    // while the player's ShowIngameInfos setting is on, those that do not ignore it. A removed entity's panels go
    // with it.
    public class IngameInfoManager
    {
        private const string PrefabFolder = "Prefabs/UI/IngameInfos/";
        private const string InfoCanvas = "UI - Infos";

        private readonly PrefabRepository _prefabRepository;
        /// <summary>
        /// Holds hidden panels too, so reopening reuses them; destroyed entries are pruned in Find.
        /// </summary>
        private readonly List<IngameInfo> _infos = new List<IngameInfo>();
        private Transform _container;
        private Transform _creationRoot;

        public static IngameInfoManager Instance { get; private set; }

        public IngameInfoManager(IMessageBus bus, PrefabRepository prefabRepository)
        {
            _prefabRepository = prefabRepository;
            bus.Subscribe<ShowIngameInfoMessage>(OnShow);
            bus.Subscribe<HideIngameInfoMessage>(OnHide);
            bus.Subscribe<EntitiesRemovedMessage>(OnEntitiesRemoved);
            Instance = this;
        }

        /// <summary>
        /// Visible means the panel exists and its own GameObject is active.
        /// </summary>
        public bool IsIngameInfoVisible(Type ingameInfo, GameEntity entity)
        {
            var info = Find(ingameInfo, entity);
            return info != null && info.gameObject.activeSelf;
        }

        internal void Forget(IngameInfo info)
        {
            _infos.Remove(info);
        }

        private void OnShow(ShowIngameInfoMessage msg)
        {
            if (msg.IngameInfo == null || !typeof(IngameInfo).IsAssignableFrom(msg.IngameInfo) || msg.IngameInfo.IsAbstract)
            {
                Logger.Log("[IngameInfo]Not an ingame info type: " + msg.IngameInfo, LogLevel.Warning);
                return;
            }

            var info = Find(msg.IngameInfo, msg.Entity);
            if (info != null && info.gameObject.activeSelf)
            {
                // An open panel only takes the new config.
                info.ForceShow |= msg.ForceShow;
                if (msg.Config != null)
                {
                    info.Config = msg.Config;
                }
                return;
            }

            // A hidden panel of this type and entity is reused; only a missing one is built.
            if (info == null)
            {
                info = Create(msg.IngameInfo);
                // The entity is set while the object is still inactive, before any of its Unity
                // callbacks run.
                info.Entity = msg.Entity;
                _infos.Add(info);
            }

            // Panels of the same entity are never hidden here, so one entity can show several
            // panel types at once.
            HideOthers(msg.Entity);

            // Assigned, not OR-ed, on reopening, so a stale forced flag from an earlier show is
            // dropped.
            info.ForceShow = msg.ForceShow;
            // Activation runs before Init, and a non-null config is applied after Init.
            info.gameObject.SetActive(true);
            info.Init();
            if (msg.Config != null)
            {
                info.Config = msg.Config;
            }
            // Init may have closed the panel for good already.
            if (_infos.Contains(info))
            {
                info.Show();
            }
        }

        private void OnHide(HideIngameInfoMessage msg)
        {
            var info = Find(msg.IngameInfo, msg.Entity);
            if (info == null)
            {
                return;
            }

            // Remove destroys the panel; otherwise it is hidden and stays in the list for reuse.
            if (msg.Remove)
            {
                info.HideAndDestroy();
            }
            else
            {
                info.Hide();
            }
        }

        private void OnEntitiesRemoved(EntitiesRemovedMessage msg)
        {
            // Runs over a copy, so the list may change while panels are destroyed.
            foreach (var info in _infos.Where(info => info != null && msg.Entities.Contains(info.Entity)).ToList())
            {
                info.HideAndDestroy();
            }
        }

        private void HideOthers(GameEntity entity)
        {
            var alwaysShow = AlwaysShow;
            foreach (var other in _infos.ToList())
            {
                // A panel stays when it belongs to this entity, is already hidden or forced, or
                // has KeptByAlwaysShow while the setting is on. With the setting off, a
                // KeptByAlwaysShow panel of another entity is hidden.
                if (other != null && other.Entity != entity && other.gameObject.activeSelf && !other.ForceShow && !(alwaysShow && other.KeptByAlwaysShow))
                {
                    other.Hide();
                }
            }
        }

        private static bool AlwaysShow
        {
            get
            {
                var serviceLocator = ServiceLocator.Instance;
                var settingsManager = serviceLocator != null ? serviceLocator.GetService<ISettingsManager>() : null;
                // False whenever the service locator, the settings manager or its settings are
                // missing.
                return settingsManager != null && settingsManager.Settings != null && settingsManager.Settings.ShowIngameInfos;
            }
        }

        private IngameInfo Find(Type ingameInfo, GameEntity entity)
        {
            // Unity's == treats destroyed panels as null, so they are pruned before matching.
            _infos.RemoveAll(info => info == null);
            // The type must match exactly, so asking for a base type finds no subclass panel.
            return _infos.FirstOrDefault(info => info.GetType() == ingameInfo && info.Entity == entity);
        }

        private IngameInfo Create(Type ingameInfo)
        {
            // The repository entry keyed by the class name wins over the Resources path.
            var prefab = _prefabRepository != null ? _prefabRepository.GetEntry(ingameInfo.Name) : null;
            if (prefab == null)
            {
                prefab = Resources.Load<GameObject>(PrefabFolder + ingameInfo.Name);
            }

            // Made under an inactive parent, so the panel awakes only once its entity is set.
            GameObject go;
            if (prefab != null)
            {
                // Instantiated under the inactive root, so the copy does not awake during
                // Instantiate.
                go = Object.Instantiate(prefab, CreationRoot, false);
            }
            else
            {
                // With no prefab, an empty RectTransform object is made and gets the component
                // added below.
                go = new GameObject(ingameInfo.Name, typeof(RectTransform));
                go.transform.SetParent(CreationRoot, false);
            }
            go.name = ingameInfo.Name;
            // Deactivated before leaving the inactive root, so it stays asleep under the active
            // canvas until OnShow activates it.
            go.SetActive(false);
            go.transform.SetParent(Container, false);

            // A prefab that already has the component keeps it; otherwise one is added.
            return (IngameInfo)(go.GetComponent(ingameInfo) ?? go.AddComponent(ingameInfo));
        }

        private Transform Container
        {
            get
            {
                if (_container == null)
                {
                    // GameObject.Find only finds active objects; without a match, a bare object of
                    // that name is made. The context menus use the same canvas name.
                    var canvas = GameObject.Find(InfoCanvas);
                    _container = canvas != null ? canvas.transform : new GameObject(InfoCanvas, typeof(RectTransform)).transform;
                }
                return _container;
            }
        }

        private Transform CreationRoot
        {
            get
            {
                if (_creationRoot == null)
                {
                    var root = new GameObject("IngameInfoCreation", typeof(RectTransform));
                    // Stays inactive for good; objects pass through it only while being built.
                    root.SetActive(false);
                    _creationRoot = root.transform;
                }
                return _creationRoot;
            }
        }
    }
}
