/*
 * Creates container entities from a container template plus saved data. ModifyData fills in a
 * missing instance id and container_id, and creates chamber records when the saved data has none.
 * AddModules attaches pin, wobble and ContainerModule modules, then one chamber module for each
 * saved deco storage, highscores or paintings chamber. Before wrapping a chamber, AddModules
 * resolves decoration templates for deco storage and reconciles saved paintings against the
 * current painting templates.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using Quatatia.Modules.Container.highscores;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.WebServices.Batches;
using Assets.Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Container;
using Quatatia.Modules.CavePaintings.Paintings;
using Quatatia.Modules.CavePaintings.PaintingParts;
using Quatatia.Modules.CavePaintings;

namespace Quatatia.Modules.Container
{
	/// <summary>
	/// Template and data lookups go through the generic base under the "container" key passed
	/// below.
	/// </summary>
	public class ContainerFactory : GenericFactory<VOContainerTemplate, VOContainer>
	{
		/// <summary>
		/// Only handed on to each PinModule this factory attaches.
		/// </summary>
		private readonly IInstanceManager _instanceManager;

		public ContainerFactory(IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager)
			: base(messageBus, "container", executionBatchManager, soundManager)
		{
			_instanceManager = instanceManager;
		}

		protected override void AddModules(GalsaNia.Core.Game.Entities.GameEntity entity, VOContainerTemplate template, VOContainer data, GameObjectDefinition gameObjectDefinition)
		{
			base.AddModules(entity, template, data, gameObjectDefinition);
			entity.AddModule(new PinModule(_messageBus, _instanceManager));
			// Uses the shared building wobble magnitude together with a fixed 0.1 second argument.
			entity.AddModule(new GameEntityWobbleModule(GalsaNia.Quatatia.Modules.Effects.EntityEffectValues.BUILDING_WOBBLE_MAGNITUDE, .1f));

			// ContainerModule goes on the same entity as the chamber modules, so
			// ContainerModule.ChamberClicked can find them through Owner.GetModules.
			var container = new ContainerModule(entity, template, data, _messageBus);
			entity.AddModule(container);

			// With no saved chambers the entity only gets the base, pin, wobble and container
			// modules.
			if (data.Chambers != null) {
				foreach (IContainerChamber chamber in data.Chambers) {
					switch (chamber.Type) {
						case ContainerChamberType.DecoStorage:
							// Each stored decoration's Template is filled from its decoration_id;
							// ContainerManager.MoveDecoToPark later matches decorations on
							// Template.construction_plan_id, so this must happen before that call.
							IFactoryManager factoryManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IFactoryManager>();
							VODecoStorageChamber decoStorageChamber = chamber as VODecoStorageChamber;
							foreach (VOChamberDeco chamberDeco in decoStorageChamber.Decorations) {
								chamberDeco.Template = factoryManager.GetFactory<DecorationFactory>().Templates.GetTemplate(chamberDeco.decoration_id);
							}
							entity.AddModule(new DecoStorageChamberModule(chamber as VODecoStorageChamber));
							break;

						case ContainerChamberType.Highscores:
							VOHighscoresChamber highscoreChamber = chamber as VOHighscoresChamber;
							entity.AddModule(new HighscoresChamberModule(highscoreChamber));
							break;

						case ContainerChamberType.Paintings:
							// Reconciles saved paintings with the templates: saved paintings or
							// parts without a template are kept as they are, and every template
							// ends up with a painting and parts.
							VOPaintingsChamber paintingsChamber = (VOPaintingsChamber)(chamber as VOPaintingsChamber);
							//match paintings in container db to db templates
							var paintingsTemplates = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IPaintingsManager>().GetPaintingTemplates();
							foreach (VOPaintingTemplate paintingTemplate in paintingsTemplates)
							{
								//find painting
								var paintingData = paintingsChamber.Paintings.FirstOrDefault(p => p.Id.Equals(paintingTemplate.Id));
								//create or edit, if paintingsdata doesn't exist add
								if (paintingData == null)
								{
									// A painting missing from the saved data gets one part per
									// template part, with all three flags false and the template's
									// coordinates.
									VOPainting painting = new VOPainting();
									painting.Id = paintingTemplate.Id;
									painting.PartsData = new List<PaintingPartData>();
									foreach (var part in paintingTemplate.Parts)
									{
										PaintingPartData partdata = new PaintingPartData(part.Id, false, false, false);
										partdata.SetCoordinates(part.XPos,part.yPos);
										painting.PartsData.Add(partdata);
									}
									paintingsChamber.Paintings.Add(painting);
								}
								else {
									//find parts within painting
									foreach (var partTemplate in paintingTemplate.Parts)
									{
										// For example, with template parts A and B and a saved
										// painting that holds only A, A keeps its flags but takes
										// the template coordinates and B is added with false
										// flags.
										var partData = paintingData.PartsData.FirstOrDefault(p => p.PartId.Equals(partTemplate.Id));
										if (partData == null)
										{
											PaintingPartData newPartData = new PaintingPartData(partTemplate.Id, false, false, false);
											newPartData.SetCoordinates(partTemplate.XPos, partTemplate.yPos);
											paintingData.PartsData.Add(newPartData);
										}
										else {
											partData.SetCoordinates(partTemplate.XPos, partTemplate.yPos);

										}
									}

								}
								// The list is replaced by a new one sorted by Id after each
								// template, so once the loop ends the paintings are in Id order.
								paintingsChamber.Paintings = paintingsChamber.Paintings.OrderBy(p => p.Id).ToList();

							}

							// Only deco storage, highscores and paintings chambers get a module;
							// other chamber types stay as plain data.
							entity.AddModule(new PaintingsChamberModule(paintingsChamber));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Gives new or incomplete container data the ids and chamber records that AddModules and
		/// ContainerManager rely on.
		/// </summary>
		protected override void ModifyData(VOContainerTemplate template, VOContainer data)
		{
			base.ModifyData(template, data);

			if (data.id == null) {
				// Data with no id gets a new MongoId, which the chambers created below copy as
				// ContainerInstanceId.
				data.id = MongoId.CreateNew();
			}
			if (string.IsNullOrEmpty(data.container_id)) {
				// container_id defaults to the template id, and ContainerManager finds a
				// container's templates by this value.
				data.container_id = template.id;
			}
			// Chambers are only built when none are saved, so a non-empty saved list is never
			// extended with chambers added to the template later.
			if (data.Chambers == null || data.Chambers.Count == 0) {
				List<IContainerChamber> listChambers = new List<IContainerChamber>();
				foreach (IContainerChamberTemplate chambTemplate in template.Chambers) {
					//if chamber is not unlocked when created ignore it, don't save to db
					if (chambTemplate.Locked) {
						continue;
					}
					IContainerChamber chamber;
					switch (chambTemplate.Type) {
						case ContainerChamberType.DecoStorage:
							chamber = new VODecoStorageChamber() {
								Id = chambTemplate.Id,
								ContainerInstanceId = data.id,
								Type = chambTemplate.Type,
								MaxSlots = ((VODecoStorageChamberTemplate)chambTemplate).InitialFreeSlots,
								Decorations = new List<VOChamberDeco>()
							};
							break;

						case ContainerChamberType.Highscores:
							chamber = new VOHighscoresChamber() {
								Id=chambTemplate.Id,
								ContainerInstanceId = data.id,
								Type = chambTemplate.Type,
							};
							break;
						case ContainerChamberType.Paintings:
							chamber = new VOPaintingsChamber() {
								Id = chambTemplate.Id,
								ContainerInstanceId = data.id,
								Type = chambTemplate.Type,
								Paintings=new List<VOPainting>(),
								Boxes = new List<Quatatia.Modules.CavePaintings.Boxes.VOPaintingBox>(),
							};
							break;
						default:
							// Any other chamber type becomes a plain VOContainerChamber that holds
							// only its id, owner id and type.
							chamber = new VOContainerChamber() {
								Id = chambTemplate.Id,
								ContainerInstanceId = data.id,
								Type = chambTemplate.Type
							};
							break;
					}
					listChambers.Add(chamber);
				}
				data.Chambers = listChambers;
			}
		}
	}
}
