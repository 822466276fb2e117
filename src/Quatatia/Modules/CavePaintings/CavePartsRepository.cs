/*
 * Registry of cave part textures keyed by string. It loads each theme's resource at most once and
 * announces every added texture with a ResourceMessage.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using Quatatia.Modules.CavePaintings.Paintings;

namespace Quatatia.Modules.CavePaintings
{
	public class CavePartsRepository:Definitions<string, UnityEngine.Texture>
	{
		private IMessageBus _messageBus;
		private IResourceManager _resourceManager;

		private List<PaintingThemes> _alreadyLoaded;

		public CavePartsRepository (IMessageBus messageBus, IResourceManager resourceManager)
		{
			_messageBus = messageBus;
			_resourceManager = resourceManager;

			_alreadyLoaded = new List<PaintingThemes> ();
		}

		internal void Add (string p, UnityEngine.Texture tex)
		{
			base.AddDefinition(p,tex);
			_messageBus.Publish<ResourceMessage>(new ResourceMessage(this,p));
		}

		public void LoadTheme (PaintingThemes theme)
		{
			if (_alreadyLoaded.Contains (theme)) {
				return;
			}

			_alreadyLoaded.Add (theme);

			// Theme names are lowercased into the resource name. The theme is marked loaded before
			// the request is made, so a request is never repeated for that theme.
			_resourceManager.LoadResource ("caveparts_" + theme.ToString().ToLower());
		}
	}
}
