/*
 * Sets up the application's service container and a small string-keyed configuration store.
 * ConfigureServiceLocator registers each service in one of three ways: as a singleton, as a
 * per-request service, or as an alias of another registration. RegisterManifestLoaders then
 * resolves some of those services and binds them to manifest section names, so it can only run
 * after the registrations and after the own instance's park manager exists. LoadConfig parses XML
 * into a tree rooted at "config" and appends retry and timeout entries; GetValue and SetValue read
 * and overwrite that tree's child nodes. Until LoadConfig runs, GetValue and SetValue only log.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Dye;
using GalsaNia.Quatatia.Modules.Items.Equipment.Weapons;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Upgrade;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Rating;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Experience;
using Alvario.Stonies.Modules.TimeChallenge;
using Alvario.Stonies.Payment;
using Alvario.Stonies.Tracking;
using Alvario.Stonies.Modules.LocalNotifications;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Effects;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Potions;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Animals.Feed;
using GalsaNia.Quatatia.Modules.Gifts;
using GalsaNia.Quatatia.Modules.Items.Products;
using Quatatia.Alvario.PrimeDay;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Repair;
using Quatatia.Alvario.Ads;
using GalsaNia.Quatatia.Modules.Agriculture;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park.Surrounding;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Construction.Messages;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Storage;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Core.Game.Input;
using Quatatia.Modules.Container;
using GalsaNia.Quatatia.Modules.Upgrade;
using AnimationsSystem;
using Quatatia.Modules.Container.highscores;
using Quatatia.Modules.CavePaintings;
using Quatatia.Games.Stonies;

namespace GalsaNia.Quatatia.Games.Stonies
{
    /// <summary>
    /// Combines container setup with configuration lookup; the two parts share no state, and
    /// _configData is the only field kept between calls.
    /// </summary>
    public class ServiceConfig : IServiceLocatorConfig, IConfig
    {
        /// <summary>
        /// Parsed configuration tree. It stays null until LoadConfig runs, and both GetValue and
        /// SetValue check for that before using it.
        /// </summary>
        private IGraphSerializer _configData;

        public ServiceConfig(){}

        /// <summary>
        /// Each call builds a new tree and replaces the earlier one. The three appended nodes hold
        /// fixed text. When the input has no nodes of those names, GetValue("maxRetries") returns
        /// "3", GetValue("timeout") returns "20" and GetValue("maxTimeout") returns "30".
        /// </summary>
        public void LoadConfig(string data)
        {
            var serFac = new XmlGraphSerializerFactory();
            _configData = serFac.CreateSerializer("config", data);
            var mT = _configData.CreateChildNode("maxRetries");
            mT.Text = "3";
            var to = _configData.CreateChildNode("timeout");
            to.Text = "20";
            var mto = _configData.CreateChildNode("maxTimeout");
            mto.Text = "30";
        }

        /// <summary>
        /// Virtual so a derived config can replace or extend the registrations. Each RegisterAlias
        /// call comes after the registration of the interface it points to: IUserManager,
        /// IPaymentManager, IEmployeeManager and IFactoryManager. Keep that order when moving
        /// lines.
        /// </summary>
        public virtual void ConfigureServiceLocator(Core.Service.ServiceManager locator)
        {
            locator.RegisterSingleton<IInitializer, ApplicationInitializer>();
            locator.RegisterSingleton<IUpdater, ApplicationUpdater>();
            locator.RegisterSingleton<IJsonConverter, JsonDotNetConverter>();

            locator.RegisterSingleton<IInstanceManager, InstanceManager>();

            locator.RegisterSingleton<IBatchService, BatchService>();
            locator.RegisterSingleton<IBatchManager, BatchManager>();

            locator.RegisterSingleton<IToolsManager, ToolsManager>();
            locator.RegisterSingleton<IWeaponsManager, WeaponsManager>();
            locator.RegisterSingleton<IClothingManager, ClothingManager>();
            locator.RegisterSingleton<IDyeManager, DyeManager>();
            locator.RegisterSingleton<IEmployeeEffectManager, EmployeeEffectManager>();
            locator.RegisterSingleton<IEquipmentManager, EquipmentManager>();
            locator.RegisterSingleton<IAnimalFoodManager, AnimalFoodManager>();
            // Fully qualified because Alvario.Stonies.Payment is also imported and has its own
            // PaymentService, which would make the short name ambiguous.
            locator.RegisterSingleton<GalsaNia.Quatatia.Payment.PaymentService, GalsaNia.Quatatia.Payment.PaymentService>();
            locator.RegisterSingleton<IRemoteServices, RemoteServices>();
            // One of four per-request registrations in this method; all other entries are
            // singletons or aliases.
            locator.RegisterPerRequest<UtilService, UtilService>();

            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<IGameConstants, GameConstants>();
            locator.RegisterSingleton<IResourceManager, ResourceManager>();
            locator.RegisterSingleton<IManifestLoader, ManifestLoader>();

            // The container hands out the same XML serializer factory type that LoadConfig creates
            // directly with new.
            locator.RegisterSingleton<IGraphSerializerFactory, XmlGraphSerializerFactory>();

            locator.RegisterSingleton<SoundRepository, SoundRepository>();
            locator.RegisterSingleton<PrefabRepository, PrefabRepository>();
            locator.RegisterSingleton<GalsaNia.Quatatia.Modules.Navigator.WindowNavigator, GalsaNia.Quatatia.Modules.Navigator.WindowNavigator>();
            locator.RegisterSingleton<GalsaNia.Quatatia.Modules.Info.IngameInfoManager, GalsaNia.Quatatia.Modules.Info.IngameInfoManager>();
            locator.RegisterSingleton<Galsania.Quatatia.Input.Scripts.ContextMenuManager, Galsania.Quatatia.Input.Scripts.ContextMenuManager>();
            locator.RegisterSingleton<CavePartsRepository, CavePartsRepository>();
            locator.RegisterSingleton<IGameEntityFactory, GameEntityFactory>();

            locator.RegisterSingleton<IUserManager, UserManager>();
            // IUserManager is the target of three aliases in this method: IUserFriendsInfo here,
            // and IEnergyProvider and IEvoLevelProvider further down. Code asking for any of those
            // interfaces is served through the UserManager registration.
            locator.RegisterAlias<IUserFriendsInfo, IUserManager>();

            locator.RegisterSingleton<IRewardManager, RewardManager>();

            // Webservices
            locator.RegisterSingleton<UserService, UserService>();
            locator.RegisterSingleton<ParkService, ParkService>();

            // Payment
            locator.RegisterSingleton<IPaymentManager, GalsaNia.Quatatia.Payment.PaymentManager>();

            // The alias points at IPaymentManager, which is the GalsaNia PaymentManager. The
            // Alvario PaymentManager, registered by concrete type in the Managers region, is a
            // separate type.
            locator.RegisterAlias<IBalanceProvider, IPaymentManager>();

            locator.RegisterSingleton<IInputManager, InputManager>();
            locator.RegisterSingleton<GameComponentRepository, GameComponentRepository>();

            locator.RegisterSingleton<IBackendNotificationManager, BackendNotificationManager>();

            locator.RegisterSingleton<ParkSimulator, ParkSimulator>();

            locator.RegisterSingleton<IStoryTaskManager, StoryTaskManager>();
            locator.RegisterSingleton<StoryTaskService, StoryTaskService>();

            locator.RegisterSingleton<IEmployeeManager, EmployeeManager>();
            locator.RegisterAlias<IExperienceLevelProvider, IEmployeeManager>();
            locator.RegisterSingleton<EmployeeService, EmployeeService>();

            locator.RegisterSingleton<ITaskFactory, TaskFactory>();

            locator.RegisterSingleton<IStatistics, Statistics>();

            // StoniesFactoryManager backs three interfaces: IFactoryManager directly and the two
            // aliases that follow. AccountModifyManager resolves IFactoryManager to reach the
            // container factory.
            locator.RegisterSingleton<IFactoryManager, StoniesFactoryManager>();
            locator.RegisterAlias<IInitializableFactoryManager, IFactoryManager>();
            locator.RegisterAlias<IGameObjectDefinitionRepositoryManager, IFactoryManager>();

            locator.RegisterSingleton<FriendsService, FriendsService>();
            locator.RegisterSingleton<IFriendsManager, FriendsManager>();

            /*****INSTANCE*****/
            locator.RegisterSingleton<IInstanceManager, InstanceManager>();

            locator.RegisterSingleton<ISoundManager, SoundManager>();
            locator.RegisterSingleton<ISettingsManager, SettingsManager>();
            locator.RegisterSingleton<SettingsService, SettingsService>();
            
            locator.RegisterSingleton<ITutorialManager, TutorialManager>();
            locator.RegisterSingleton<TutorialFactory, TutorialFactory>();
            locator.RegisterSingleton<TutorialService, TutorialService>();
            locator.RegisterSingleton<AnimationRepository, AnimationRepository>();

            locator.RegisterSingleton<ErrorLogger, ErrorLogger>();
            locator.RegisterSingleton<ErrorLoggerService, ErrorLoggerService>();

            locator.RegisterSingleton<DragDropManager, DragDropManager>();
            locator.RegisterSingleton<IFoodManager, FoodManager>();

            locator.RegisterSingleton<IProductManager, ProductManager>();
            locator.RegisterSingleton<ProductService, ProductService>();
            locator.RegisterSingleton<IProductionManager, ProductionManager>();

            locator.RegisterSingleton<ResearchService, ResearchService>();
            locator.RegisterSingleton<IResearchManager, ResearchManager>();

            locator.RegisterSingleton<ExtensionService, ExtensionService>();
            locator.RegisterSingleton<IExtensionManager, ExtensionManager>();
            locator.RegisterSingleton<EvoLevelService, EvoLevelService>();
            locator.RegisterSingleton<IEvoLevelManager, EvoLevelManager>();
            
            locator.RegisterSingleton<ProductionService, ProductionService>();

            locator.RegisterSingleton<IAgricultureManager, AgricultureManager>();
            locator.RegisterSingleton<IPotionManager, PotionManager>();
            locator.RegisterSingleton<IProductConverterManager, ProductConverterManager>();
            
            // These two aliases give UserManager two more interfaces besides IUserFriendsInfo,
            // declared separately from the IUserManager registration near the top.
            locator.RegisterAlias<IEnergyProvider, IUserManager>();
            locator.RegisterAlias<IEvoLevelProvider, IUserManager>();

            locator.RegisterSingleton<IConstructionManager, ConstructionManager>();
            locator.RegisterSingleton<ConstructionService, ConstructionService>();

            locator.RegisterSingleton<IUnlockManager, UnlockManager>();

            locator.RegisterSingleton<IGameObjectPool, GameObjectPool>();

            locator.RegisterSingleton<IGiftsService, GiftsService>();
            locator.RegisterSingleton<IGiftsManager, GiftsManager>();

            locator.RegisterSingleton<IShopManager, ShopManager>();
            locator.RegisterSingleton<ShopService, ShopService>();

            locator.RegisterSingleton<SurroundingManager, SurroundingManager>();
            locator.RegisterSingleton<ILocalization, CachedLocalization>();

            #region Tasks

            // Per-request services. The Alvario payment service is fully qualified because
            // GalsaNia.Quatatia.Payment also declares a PaymentService.
            locator.RegisterPerRequest<TimeChallengeService, TimeChallengeService>();
            locator.RegisterPerRequest<Alvario.Stonies.Payment.PaymentService, Alvario.Stonies.Payment.PaymentService>();
            locator.RegisterPerRequest<HighscoresService, HighscoresService>();
            
            #endregion

            #region Managers

            // global:: is required here: inside GalsaNia.Quatatia.Games.Stonies, a name beginning
            // with Quatatia would bind to GalsaNia.Quatatia first.
            locator.RegisterSingleton<IPrimeDayManager, global::Quatatia.Alvario.PrimeDay.PrimeDayManager>();
            locator.RegisterSingleton<RatingManager, RatingManager>();
            // A second type named PaymentManager, from the Alvario namespace, registered under its
            // own concrete type. Requests for IPaymentManager still get the GalsaNia one
            // registered in the Payment section.
            locator.RegisterSingleton<Alvario.Stonies.Payment.PaymentManager, Alvario.Stonies.Payment.PaymentManager>();
            locator.RegisterSingleton<TrackingManager, TrackingManager>();
            locator.RegisterSingleton<ITimeChallengeManager, TimeChallengeManager>();
            locator.RegisterSingleton<LocalNotificationManager, LocalNotificationManager>();
            
            locator.RegisterSingleton<IRepairManager, RepairManager>();

            locator.RegisterSingleton<IAdsManager, AdManager>();

            locator.RegisterSingleton<global::Quatatia.Alvario.CrossPromotion.ICrossPromotionManager, global::Quatatia.Alvario.CrossPromotion.CrossPromotionManager>();
            
            locator.RegisterSingleton<IContainerManager, ContainerManager>();
            // AccountModifyManager subscribes to park-handled messages and places the cave
            // container; it becomes available only through this singleton registration.
            locator.RegisterSingleton<IAccountModifyManager, AccountModifyManager>();
            locator.RegisterSingleton<IHighscoresManager, HighscoresManager>();
            
            locator.RegisterSingleton<IPaintingsManager, PaintingsManager>();
            locator.RegisterSingleton<global::Quatatia.Modules.Boost.IBoostManager, global::Quatatia.Modules.Boost.BoostManager>();
            
            #endregion
        }

        #region Handling manifests 

        /// <summary>
        /// Resolves services at call time, so ConfigureServiceLocator must already have run on the
        /// same locator. Each AddLoader ties a manifest section name to the object that will read
        /// it.
        /// </summary>
        public void RegisterManifestLoaders(Core.Service.ServiceManager locator)
        {
            var manifestLoader = locator.GetService<IManifestLoader>();
            manifestLoader.AddLoader("resources", locator.GetService<IResourceManager>());
            // Goes through IInstanceManager to the Own instance's ParkManager. That object must
            // already exist when this method runs, not just be registered, or the property chain
            // fails.
            manifestLoader.AddLoader("gameobjects", locator.GetService<IInstanceManager>().Own.ParkManager);
            // The game component loader is not in the container; a new one is built here around
            // the registered GameComponentRepository.
            manifestLoader.AddLoader("gamecomponents", new GameComponentLoader(locator.GetService<GameComponentRepository>()));
            // TutorialFactory is resolved three times from its singleton registration and handles
            // three section names: tutorial, tutorials and tutorialPresets.
            manifestLoader.AddLoader("tutorial", locator.GetService<TutorialFactory>());            
            manifestLoader.AddLoader("tutorials", locator.GetService<TutorialFactory>());
            manifestLoader.AddLoader("tutorialPresets", locator.GetService<TutorialFactory>());
            manifestLoader.AddLoader("bodyparts", locator.GetService<IEmployeeManager>());
            manifestLoader.AddLoader("extensions", locator.GetService<IExtensionManager>());
            manifestLoader.AddLoader("avatars", locator.GetService<ISettingsManager>());
            manifestLoader.AddLoader("animations", locator.GetService<AnimationRepository>());
        }

        #endregion

        /// <summary>
        /// Looks up a direct child of the config root by name. It returns the child's text, or null
        /// in two cases: the name is unknown, which is logged as an error, or LoadConfig has not
        /// run, which is logged as a warning. Callers must handle null.
        /// </summary>
        public string GetValue(string p)
        {
            if (_configData != null)
            {
                IGraphSerializer data = _configData.GetChildNode(p);
                if (data != null)
                {
                    return data.Text;
                }
                else
                {
                    Logger.Log("Tried to get unknown config value: " + p, LogLevel.Error);
                    return null;
                }
            }
            else
            {
                Logger.Log("_configData not loaded, yet! Trying to get Value: " + p, LogLevel.Warning);
                return null;
            }
        }

        /// <summary>
        /// Takes the value first and the key second. Only existing nodes change: SetValue("40",
        /// "timeout") turns the timeout entry into "40", while an unknown key is ignored without
        /// any log and no node is created.
        /// </summary>
        public void SetValue(string val, string key)
        {
            if (_configData != null)
            {
                var data = _configData.GetChildNode(key);
                if (data != null)
                {
                    data.Text = val;
                }

            }
            else
            {
                // Before LoadConfig nothing can be stored, so the value is dropped and only this
                // warning is written.
                Logger.Log("_configData not loaded, yet!", LogLevel.Warning);
                return;
            }
        }

    }
}
