/*
 * Runs entirely from the message bus. OnShow always closes the current menu first, then builds and
 * starts the new one. OnHide closes it only on a type match. Create finds a prefab or makes a bare
 * object, and adds the component if missing. It builds under a hidden root and then moves the
 * object, still inactive, to the canvas. Entity and Config are set before activation and Init.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Resource;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Galsania.Quatatia.Input.Scripts
{
    // Opens the context menu asked for by ShowContextMenuMessage, one at a time, and closes it on
    // HideContextMenuMessage (of its type, or of any type when none is named). The menu is made
    // from the prefab repository's entry of the type name or Resources
    // "Prefabs/UI/ContextMenus/<type name>", under the "UI - Infos" canvas.
    public class ContextMenuManager
    {
        private const string PrefabFolder = "Prefabs/UI/ContextMenus/";
        private const string MenuCanvas = "UI - Infos";

        private readonly PrefabRepository _prefabRepository;
        /// <summary>
        /// The single open menu; null when none is open.
        /// </summary>
        private ContextMenuBase _current;
        private Transform _container;
        private Transform _creationRoot;

        public ContextMenuManager(IMessageBus bus, PrefabRepository prefabRepository)
        {
            _prefabRepository = prefabRepository;
            bus.Subscribe<ShowContextMenuMessage>(OnShow);
            bus.Subscribe<HideContextMenuMessage>(OnHide);
        }

        private void OnShow(ShowContextMenuMessage msg)
        {
            // Closes even when the message turns out to be invalid, so a bad show request still
            // hides the open menu.
            CloseCurrent();
            // Null, non-ContextMenuBase or abstract types are ignored because no component can be
            // made from them.
            if (msg.ContextMenu == null || !typeof(ContextMenuBase).IsAssignableFrom(msg.ContextMenu) || msg.ContextMenu.IsAbstract)
            {
                return;
            }

            var menu = Create(msg.ContextMenu);
            menu.Entity = msg.Entity;
            menu.Config = msg.Config;
            _current = menu;
            // Activation comes after Entity and Config are set, so the menu's Unity callbacks
            // already see both; Init runs last.
            menu.gameObject.SetActive(true);
            menu.Init();
        }

        private void OnHide(HideContextMenuMessage msg)
        {
            // An exact type match is required, so a message naming a base type does not close a
            // subclass menu.
            if (_current != null && (msg.ContextMenu == null || _current.GetType() == msg.ContextMenu))
            {
                CloseCurrent();
            }
        }

        private void CloseCurrent()
        {
            var menu = _current;
            // _current is cleared before HideAndDestroy, so a nested show or hide during the
            // teardown does not close this menu again.
            _current = null;
            if (menu != null)
            {
                menu.HideAndDestroy();
            }
        }

        private ContextMenuBase Create(System.Type contextMenu)
        {
            // The repository entry keyed by the class name wins over the Resources path.
            var prefab = _prefabRepository != null ? _prefabRepository.GetEntry(contextMenu.Name) : null;
            if (prefab == null)
            {
                prefab = Resources.Load<GameObject>(PrefabFolder + contextMenu.Name);
            }

            // Made under an inactive parent, so the menu awakes only once it has its entity and config.
            GameObject go;
            if (prefab != null)
            {
                // The inactive root keeps the copy from awaking during Instantiate.
                go = Object.Instantiate(prefab, CreationRoot, false);
            }
            else
            {
                // With no prefab, an empty RectTransform object is made and gets the component
                // added below.
                go = new GameObject(contextMenu.Name, typeof(RectTransform));
                go.transform.SetParent(CreationRoot, false);
            }
            // Overwrites the "(Clone)" suffix Instantiate adds.
            go.name = contextMenu.Name;
            // Deactivated before leaving the inactive root, so it stays asleep once it sits under
            // the active container.
            go.SetActive(false);
            go.transform.SetParent(Container, false);

            // A prefab that already has the component keeps it; otherwise one is added.
            return (ContextMenuBase)(go.GetComponent(contextMenu) ?? go.AddComponent(contextMenu));
        }

        private Transform Container
        {
            get
            {
                // Unity's == also treats a destroyed transform as null, so a lost canvas is looked
                // up again.
                if (_container == null)
                {
                    // GameObject.Find only finds active objects; without a match, a bare object of
                    // that name is made to hold the menus.
                    var canvas = GameObject.Find(MenuCanvas);
                    _container = canvas != null ? canvas.transform : new GameObject(MenuCanvas, typeof(RectTransform)).transform;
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
                    var root = new GameObject("ContextMenuCreation", typeof(RectTransform));
                    // Stays inactive for good; objects pass through it only while being built.
                    root.SetActive(false);
                    _creationRoot = root.transform;
                }
                return _creationRoot;
            }
        }
    }
}
