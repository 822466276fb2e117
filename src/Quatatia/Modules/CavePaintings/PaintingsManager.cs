/*
 * Loads painting templates from the product manager's response, numbers them within each theme,
 * loads the cave parts for every theme, and registers itself as a product template extender that
 * builds painting box templates from product JSON. Most queries and edits go through the paintings
 * chamber, which is found lazily among the current instance's container entities and cached once
 * found. New boxes come either from the PaintingBox reward handler or from the chamber's pending
 * box ids. Pending ids are turned into boxes at initialization if the chamber already exists, or
 * otherwise after the first CompleteParkHandledMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Quatatia.Modules.CavePaintings.Commands;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Messages;
using Quatatia.Modules.CavePaintings.Paintings;
using Quatatia.Modules.Container;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using Newtonsoft.Json.Linq;
using Quatatia.Modules.CavePaintings.PaintingParts;
using Quatatia.Modules.CavePaintings.Boxes;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Park;
using Assets.Quatatia.Modules.CavePaintings.Container;
using Assets.Quatatia.Modules.CavePaintings.Messages;
using UniExtensions;

namespace Quatatia.Modules.CavePaintings
{
	public class PaintingsManager : InitializableService, IPaintingsManager, IProductTemplateExtender
	{
		private IProductManager _productManager;

		/// <summary>
		/// Filled once in InitializeSelf; never null after that, because a missing list is replaced
		/// with an empty one.
		/// </summary>
		private List<VOPaintingTemplate> _paintingTemplates;
		/// <summary>
		/// Grows each time GetExtensionData sees a PaintingBox product template;
		/// SetPaintingBoxTemplate binds boxes to these entries by id.
		/// </summary>
		private List<IPaintingBoxTemplate> _paintingBoxTemplates;

		/// <summary>
		/// Kept so OnCompleteParkOfUserHandled can unsubscribe itself after its first call.
		/// </summary>
		private MessageSubscriptionToken _completeParkToken;

		/// <summary>
		/// Cache for PaintingsChamber; it stays null until a matching container is found, so the
		/// lookup repeats on every read until then.
		/// </summary>
		private VOPaintingsChamber _paintingsChamber;

		public PaintingsManager(IMessageBus messageBus, 
			IProductManager productManager, 
			IRewardManager rewards,
			IStatistics statistic)
			: base(messageBus)
		{
			// Build uses white, the same colour GetThemeColor returns for themes missing from this
			// map.
			_themeColorMapping = new Dictionary<PaintingThemes, Color>
			{
				{ PaintingThemes.Build, Color.white },
				{ PaintingThemes.Hunt, new Color(0.203f, 0.917f, 1f) },
				{ PaintingThemes.Pray, new Color(0.635f, 0.368f, 1f) },
				{ PaintingThemes.Farm, new Color(0.545f, 0.882f, 0.243f) },
				{ PaintingThemes.Art, new Color(1f, 0.670f, 0.109f) },
			};

			_productManager = productManager;
			_paintingBoxTemplates = new List<IPaintingBoxTemplate>();

			// Throws if "amount" or "painting_box_id" is missing, or if the amount is not an
			// integer. An amount of 3 gives three boxes with the same id, created by one command
			// and counted by one statistic increment.
			rewards.AddRewardHandler(RewardType.PaintingBox, delegate(Dictionary<string, string> rewardParams)
			{
				int amount = int.Parse(rewardParams["amount"]);
				List<VOPaintingBox> boxesToAdd = new List<VOPaintingBox>();
				for (int i = 0; i < amount; i++)
				{
					VOPaintingBox paintingBox = new VOPaintingBox {PaintingBoxId = rewardParams["painting_box_id"]};
					SetPaintingBoxTemplate(paintingBox);
					boxesToAdd.Add(paintingBox);
				}
				CreatePaintingBoxCommand command = new CreatePaintingBoxCommand(boxesToAdd);
				command.Execute();

				statistic.IncrementStat(rewardParams["painting_box_id"] + "_collected");
			});
		}

		
		public override int PriorityNum
		{
			get { return 3; }
		}

		public override InitPriority Priority
		{
			get { return InitPriority.High; }
		}

		/// <summary>
		/// The product manager is the only dependency; InitializeSelf reads its products response.
		/// </summary>
		protected override IEnumerable<IInitializable> Dependencies
		{
			get { return new[] { _productManager }; }
		}

		public VOPaintingsChamber PaintingsChamber
		{
			get
			{
				if(_paintingsChamber != null)
				{
					return _paintingsChamber;
				}

				// Takes the first container entity whose ContainerModule has a chamber of type
				// Paintings, so if there are several, only the first is used.
				var container = ServiceLocator.Instance.GetService<IInstanceManager>()
					.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER)
					.FirstOrDefault(b => b.GetModule<ContainerModule>().Data.Chambers.Any(c => c.Type == ContainerChamberType.Paintings));

				if (container != null)
				{
					_paintingsChamber = container.GetModule<PaintingsChamberModule>().Data as VOPaintingsChamber; //this can lead to NULL if we are in Cave-Chamber
				}

				return _paintingsChamber;
			}
		}

		protected override void InitializeSelf()
		{
			if (IsInitialized)
			{
				return;
			}

			// The manager keeps the Paintings list and sets the response's reference to null, so
			// later readers of the response see no paintings.
			GetProductsResponse productsResponse = _productManager.GetProductsResponse();

			_paintingTemplates = productsResponse.Paintings;

			productsResponse.Paintings = null;

			if (_paintingTemplates == null)
			{
				_paintingTemplates = new List<VOPaintingTemplate>();
			}

			//set indices according to relevance (order in config)
			foreach (PaintingThemes theme in Enum.GetValues(typeof(PaintingThemes)).Cast<PaintingThemes>())
			{
				IEnumerable<VOPaintingTemplate> templates = _paintingTemplates.Where(t => t.Theme == theme);

				// Indices count up within one theme, in config order. For example, Hunt templates
				// at positions 0, 3 and 5 of the list get indices 0, 1 and 2.
				var index = 0;
				foreach (var t in templates)
				{
					t.PaintingIndex = index;
					index++;
				}
			}

			//load parts data
			var themes = Enum.GetValues(typeof(PaintingThemes)).Cast<PaintingThemes>();
			var cavePartCollection = ServiceLocator.Instance.GetService<CavePartsRepository>();
			foreach (var theme in themes)
			{
				cavePartCollection.LoadTheme(theme);
			}

			_productManager.RegisterProductInfoHandler(this);

			// If the chamber is not reachable yet, pending boxes wait until a completed park has
			// been handled.
			if (PaintingsChamber != null)
			{
				CreateBoxesFromPendingBoxes();
			}
			else
			{
				_completeParkToken = _bus.Subscribe<CompleteParkHandledMessage>(OnCompleteParkOfUserHandled);
			}

			// Set at the end so the IsInitialized check at the top only skips a run that has
			// finished.
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
		}

		/// <summary>
		/// For a PaintingBox template, reads data["painting"]["painting_theme"] and parses it
		/// ignoring case, so "hunt" becomes Hunt; an unknown name makes Enum.Parse throw. Each call
		/// appends a new entry, and SetPaintingBoxTemplate takes the first one with a matching id.
		/// </summary>
		public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
		{
			if (template.Categories.Contains(ProductCategory.PaintingBox))
			{
				var extraData = data["painting"];
				var paintingBoxDataTemplate = new VOPaintingBoxTemplate
				{
					Id = template.Id,
					Theme = (PaintingThemes)Enum.Parse(typeof(PaintingThemes), extraData["painting_theme"].ToString(), true),
				};

				_paintingBoxTemplates.Add(paintingBoxDataTemplate);

				return paintingBoxDataTemplate;
			}

			return null;
		}

		public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
		{
			// Only products that already carry a painting box template extension get a
			// VOPaintingBox, which holds just the part_id from the JSON.
			if (product.HasExtensionData<IPaintingBoxTemplate>())
			{
				var paintingBoxData = new VOPaintingBox
				{
					PartId = data["part_id"].ToString(),
				};
				return paintingBoxData;
			}

			return null;
		}

		public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
		{
		}

		/// <summary>
		/// Returns each theme that has at least one template at or below the user's EvoLevel,
		/// without duplicates, sorted by enum value. With Hunt at level 1 and Farm at levels 2 and
		/// 5, a level 3 user gets Hunt and Farm.
		/// </summary>
		public IEnumerable<PaintingThemes> GetAllowedThemes()
		{
			var currentLevel = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;
			var templates = _paintingTemplates.Where(t => t.EvoLevel <= currentLevel);
			var themes = new List<PaintingThemes>();
			foreach (var paintingTemplate in templates)
			{
				if (!themes.Contains(paintingTemplate.Theme))
				{
					themes.Add(paintingTemplate.Theme);
				}
			}
			themes.Sort();
			return themes;
		}

		public List<VOPaintingBox> GetPaintingBoxes()
		{
			// Binds templates again on every call, so boxes added before their template was
			// registered pick it up now.
			PaintingsChamber.Boxes.ForEach(SetPaintingBoxTemplate);
			return PaintingsChamber.Boxes;
		}

		public List<VOPaintingBox> GetPaintingBoxesForTheme(PaintingThemes theme)
		{
			PaintingsChamber.Boxes.ForEach(SetPaintingBoxTemplate);
			return PaintingsChamber.Boxes.Where(b => b.Template.Theme == theme).ToList();
		}

		private void SetPaintingBoxTemplate(VOPaintingBox paintingBox)
		{
			// Matches the template Id against the box's PaintingBoxId; if nothing matches, the box
			// keeps whatever Template it had.
			var paintingTemplate = _paintingBoxTemplates.FirstOrDefault(t => t.Id.Equals(paintingBox.PaintingBoxId));
			if (paintingTemplate != null)
			{
				paintingBox.Template = paintingTemplate;
			}
		}

		public List<VOPaintingTemplate> GetPaintingTemplates()
		{
			return _paintingTemplates;
		}

		public List<VOPaintingTemplate> GetPaintingTemplates(PaintingThemes theme)
		{
			return _paintingTemplates.Where(t => t.Theme == theme).ToList();
		}

		public VOPaintingTemplate GetPaintingTemplate(string paintingId)
		{
			// Template ids are compared through Id.Value, while user paintings are compared
			// directly by their Id string.
			return _paintingTemplates.FirstOrDefault(t => t.Id.Value.Equals(paintingId));
		}

		public List<VOPainting> GetUserPaintings()
		{
			return PaintingsChamber.Paintings;
		}

		public List<VOPainting> GetUserPaintings(PaintingThemes theme)
		{
			IEnumerable<VOPaintingTemplate> themeTemplates = _paintingTemplates.Where(t => t.Theme.Equals(theme));
			// themeTemplates is a lazy query, so it is evaluated again for each painting checked.
			return PaintingsChamber.Paintings.Where(p => themeTemplates.Any(t => t.Id.Value.Equals(p.Id))).ToList();
		}

		public VOPainting GetUserPainting(string paintingId)
		{
			return PaintingsChamber.Paintings.FirstOrDefault(p => p.Id.Equals(paintingId));
		}

		public VOPaintingTemplate GetPaintingTemplateForPart(string partId)
		{
			VOPaintingTemplate template = _paintingTemplates.FirstOrDefault(t => t.Parts.Any(p => p.Id.Equals(partId)));
			return template;
		}

		public VOPaintingPartTemplate GetPartTemplate(string partId)
		{
			// Scans templates in list order and returns the first part with this id, or null if no
			// template has it.
			foreach(VOPaintingTemplate template in _paintingTemplates)
			{
				VOPaintingPartTemplate partTemplate = template.Parts.FirstOrDefault(p => p.Id.Equals(partId));
				if(partTemplate != null)
				{
					return partTemplate;
				}
			}

			return null;
		}

		public void AddPaintingBoxToWarehouse(VOPaintingBox paintingBox)
		{
			// Adds the box to the chamber's list directly, without going through a command.
			PaintingsChamber.Boxes.Add(paintingBox);
		}

		#region AddPartToPainting

		/// <summary>
		/// Finds the template that owns the part, then the user painting with that template's id;
		/// the command does the actual work, and nothing happens if the user has no such painting.
		/// </summary>
		public void AddPaintingPartToPainting(string paintingBoxId, string partId)
		{
// we need to find part for part id
			VOPaintingTemplate template = _paintingTemplates.FirstOrDefault(t => t.Parts.Any(p => p.Id.Equals(partId)));

			// use painting id from part
			VOPainting painting = this.GetUserPainting((string)template.Id);

			if (painting != null)
			{
				var paintingCommand = new AddPartToPaintingCommand(painting, paintingBoxId, partId, PaintingsChamber);

				paintingCommand.Execute();
			}
		}

		/// <summary>
		/// Marks the part as added and pending activation without a command. Rewards are granted
		/// and shown once the number of added parts equals the template's part count: with 4 parts
		/// and 3 already added, adding the fourth makes 4 == 4. The two show messages are published
		/// whether or not the painting is complete.
		/// </summary>
		public void AddPaintingPartToPainting(string partId)
		{
			// we need to find part for part id
			VOPaintingTemplate template = _paintingTemplates.FirstOrDefault(t => t.Parts.Any(p => p.Id.Equals(partId)));

			// use painting id from part
			VOPainting painting = this.GetUserPainting((string)template.Id);

			if (painting != null)
			{
				var partData = painting.PartsData.FirstOrDefault(p => p.PartId.Equals(partId));
				if (partData != null)
				{
					partData.AlreadyAdded = true;
					partData.PendingActivation = true;
				}
				//GrantRewards & show rewards
				if (painting.PartsData.Count(p => p.AlreadyAdded) == template.Parts.Count)
				{
					var rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();

					//grant rewards
					rewardManager.GrantRewards(template.Rewards);
					//show rewards
					rewardManager.ShowRewards(template.Rewards, null, true);
				}

				_bus.Publish(new ShowPaintingMessage(this, (string)template.Id));
				_bus.Publish (new ShowPartAddedEffectMessage (this, (string)template.Id, partId, new Vector3 (0.5f, 0.5f, 0.5f)));
			}
		}

		public bool PartUsable(string partId)
		{
			// we need to find part for part id
			VOPaintingTemplate template = _paintingTemplates.FirstOrDefault(t => t.Parts.Any(p => p.Id.Equals(partId)));

			// use painting id from part
			VOPainting painting = this.GetUserPainting((string)template.Id);

			// A part counts as usable when the user has no painting for its template, or when that
			// painting has not yet marked this part as added.
			return painting == null || !painting.PartsData.Any(p => p.PartId.Equals(partId) && p.AlreadyAdded);
		}
		#endregion

		public void RecyclePaintingBox(string paintingBoxId, string paintingPartId)
		{
			// A box is identified by both its box id and its part id, because boxes of the same
			// type can hold different parts.
			VOPaintingBox paintingBox = PaintingsChamber.Boxes.FirstOrDefault(b => b.PaintingBoxId.Equals(paintingBoxId) && b.PartId.Equals(paintingPartId));

			var paintingCommand = new RecyclePaintingPartCommand(paintingBox, PaintingsChamber);
			paintingCommand.Execute();
		}

		public void RemovePaintingBox(string paintingBoxId, string paintingPartId)
		{
			// Removes only the first matching box; if none matches, nothing changes.
			VOPaintingBox paintingBox = PaintingsChamber.Boxes.FirstOrDefault(b => b.PaintingBoxId.Equals(paintingBoxId) && b.PartId.Equals(paintingPartId));

			if (paintingBox != null)
			{
				PaintingsChamber.Boxes.Remove(paintingBox);
			}
		}

		private readonly Dictionary<PaintingThemes, Color> _themeColorMapping;
		public Color GetThemeColor(PaintingThemes theme)
		{
			if (_themeColorMapping.ContainsKey(theme))
			{
				return _themeColorMapping[theme];
			}

			return Color.white;
		}

		private void CreateBoxesFromPendingBoxes()
		{
			//without it can happen that the user will see that he has new painting box waiting only after the first CP phase
			if (PaintingsChamber.PendingBoxes != null && PaintingsChamber.PendingBoxes.Count > 0)
			{
				List<VOPaintingBox> boxesToAdd = new List<VOPaintingBox>();

				// Starts empty, so the first id always counts as a change and the empty list is
				// not flushed.
				string lastBoxId = string.Empty;

				// Consecutive equal ids are grouped, with one command per group. [A, A, B, A]
				// gives commands for [A, A], [B] and [A].
				PaintingsChamber.PendingBoxes.ForEach(delegate(string boxId)
				{
					if (!lastBoxId.Equals(boxId))
					{
						if (boxesToAdd.Count > 0)
						{
							CreatePaintingBoxCommand command = new CreatePaintingBoxCommand(boxesToAdd);
							command.Execute();
						}

						boxesToAdd.Clear();
					}

					lastBoxId = boxId;
					VOPaintingBox paintingBox = new VOPaintingBox { PaintingBoxId = boxId };
					SetPaintingBoxTemplate(paintingBox);
					boxesToAdd.Add(paintingBox);
				});

				if (boxesToAdd.Count > 0)
				{
					CreatePaintingBoxCommand command = new CreatePaintingBoxCommand(boxesToAdd);
					command.Execute();
				}

				// Cleared so the same pending ids are not turned into boxes a second time.
				PaintingsChamber.PendingBoxes.Clear();
			}
		}

		private void OnCompleteParkOfUserHandled(CompleteParkHandledMessage msg)
		{
			// Unsubscribes first, so this runs only once; if the chamber is still missing, the
			// pending boxes stay and nothing else is subscribed.
			_bus.Unsubscribe(_completeParkToken);

			if(PaintingsChamber != null)
			{
				CreateBoxesFromPendingBoxes();
			}
		}
	}
}
