/*
 * Drives the in-world info panel for a building's first production slot, showing needed inputs,
 * expected outputs, remaining time and the start, finish and buy buttons. Init resolves services,
 * subscribes to production started and finished messages and forces a first Refresh. Refresh lets
 * UpdateProducts rebuild the product lists and the buy flag, then sets visibility from the slot's
 * Started, Planned and completion state. OnTick keeps the timer label current. A finished
 * production hides the panel through the message bus.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Park;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;

/**
 * Extends the Entity's info window.
 * Sets the timer and product label according to current production.
 */
public class ProductionIngameInfo : ResourceIngameInfo
{
    public ListConfig ToProductsList;
    public Button CloseButton;

    ListProvider<ProductUserCount, ProductQuantity> _toProductsContentProvider;

    private IProductionManager _productionManager;
    private List<ProductUserCount> to;
    private ProductionEntityModule _productionEntity;
    private VOProductionSlot _productionSlot;

    private bool _buyAllowed;

    private IUser _user;

    public string Id
    {
        get
        {
            // This is empty when nothing is planned; otherwise it is the conversion id as a
            // string.
            return _productionSlot.ProductConversion != null ? _productionSlot.ProductConversion.Id.Value : string.Empty;
        }
    }

    public override void Init()
    {
        base.Init();

        if (_toProductsContentProvider == null)
            _toProductsContentProvider = new ListProvider<ProductUserCount, ProductQuantity>(ToProductsList){UpdateDelegate = UpdateResultProduct};

        var serviceLocator = GalsaNia.Core.Service.ServiceLocator.Instance;
        _productionManager = serviceLocator.GetService<IProductionManager>();
        _user = serviceLocator.GetService<IUserManager>().User;

        AddSubscribtionForCleanup(_messageBus.Subscribe<ProductionStartedMessage>(OnProductionStarted));
        AddSubscribtionForCleanup(_messageBus.Subscribe<ProductionFinishedMessage>(OnProductionFinished));

        _productionEntity = this.Entity.GetModule<ProductionEntityModule>();

        // The panel tracks only the first production slot of the building.
        _productionSlot = this.Entity.GetModule<BuildingDataProvider>().Data.production_slots.FirstOrDefault();

        // Reset before Refresh; UpdateProducts also resets it before recomputing.
        _buyAllowed = true;

        this.Refresh(true);
    }

    public void StartProduction()
    {
        if (_productionSlot.ProductConversion != null)
        {
            _productionManager.StartProduction(_productionSlot, this.Entity);
        }
    }

    public void FinishProduction()
    {
        // Finishing the production is done by accelerating the running slot.
        _productionManager.AccelerateProduction(_productionSlot);
    }

    public void OnCancelProduction()
    {
        _productionManager.CancelProduction(_productionSlot, this.Entity, true);
    }

    private void OnProductionStarted(ProductionStartedMessage msg)
    {
        // The slots are compared by reference, so production starting in other slots leaves this
        // panel unchanged.
        if (msg.Slot == _productionSlot)
            this.Refresh();
    }

    private void OnProductionFinished(ProductionFinishedMessage msg)
    {
        // Any finished message hides the panel for this info's owner; the code does not check
        // which slot finished.
        _messageBus.Publish(new HideIngameInfoMessage(this, typeof(ProductionIngameInfo), _productionEntity.Owner, true));
    }

    protected override void OnTick()
    {
        base.OnTick();

        UpdateTime();
    }

    protected override void Refresh(bool forceRefresh = false)
    {
        // The flag is cleared first, so it ends true only when the check below passes.
        _forceShow = false;

        var hasProductionSlot = _productionSlot.ProductConversion != null;
        // With nothing planned, no element is touched and the panel keeps its previous state.
        if (!hasProductionSlot)
            return;

        // An idle slot with enough stock forces the update below even when the game object is
        // inactive.
        if (!_productionSlot.Started && _productionSlot.ProductConversion != null && _productionSlot.HasAllResources)
            _forceShow = true;

        if (_forceShow || gameObject.activeSelf || forceRefresh)
        {
            // This must run before the buy button check, because it recomputes _buyAllowed.
            UpdateProducts();

            // The input panel shows only for a planned slot that is idle and short of some input.
            ProductParent.gameObject.SetActive(!_productionSlot.Started && _productionSlot.ProductConversionId != null && !_productionSlot.HasAllResources);

            // A missing completion time counts as still running, so outputs, time, close and
            // finish show while planned or started and not yet due.
            ToProductsList.gameObject.SetActive((_productionSlot.Started || _productionSlot.Planned) && (_productionSlot.CompletionTime == null || _productionSlot.CompletionTime.GetRemainingSeconds() > 0));
            if (TimeArea != null)
            {
                TimeArea.gameObject.SetActive((_productionSlot.Started || _productionSlot.Planned) && (_productionSlot.CompletionTime == null || _productionSlot.CompletionTime.GetRemainingSeconds() > 0));
            }
            if (
                CloseButton != null)
            {
                CloseButton.gameObject.SetActive((_productionSlot.Started || _productionSlot.Planned) && (_productionSlot.CompletionTime == null || _productionSlot.CompletionTime.GetRemainingSeconds() > 0));
            }


            UpdateTime();

            if (StartButton != null)
                StartButton.gameObject.SetActive(!_productionSlot.Started && _productionSlot.ProductConversion != null && _productionSlot.HasAllResources);

            if (FinishButton != null)
                FinishButton.gameObject.SetActive(_productionSlot.Started && (_productionSlot.CompletionTime == null || _productionSlot.CompletionTime.GetRemainingSeconds() > 0));

            // Buying needs a planned, idle slot that lacks inputs, and no lacking input may be
            // priced below 0.01.
            if (BuyButton != null)
                BuyButton.gameObject.SetActive(!_productionSlot.Started && _productionSlot.Planned && _productionSlot.ProductConversion != null && !_productionSlot.HasAllResources && _buyAllowed);

        }
    }

    private void UpdateTime()
    {
        if (TimeLabel != null)
        {
            if (_productionSlot.Started || _productionSlot.Planned)
            {
                TimeLabel.text = _productionSlot.CompletionTime != null ? DateUtils.timeSpanString(_productionSlot.CompletionTime.GetRemainingSeconds(), false) : string.Empty;
            }
        }
        // The force flag is cleared once a started production is due, whatever Refresh set it to.
        if (_productionSlot.Started && _productionSlot.CompletionTime != null && _productionSlot.CompletionTime.GetRemainingSeconds() <= 0)
        {
            _forceShow = false;
        }
    }

    /**
    * Refreshes all product panels. 
    */
    protected void UpdateProducts()
    {
        List<ProductUserCount> from = new List<ProductUserCount>();
        // The flag is reset on each call, so only inputs that are short right now can block
        // buying.
        _buyAllowed = true;
        if (_productionSlot.ProductConversion != null)
        {
            // Inputs are listed only before the start; a started slot passes an empty input list.
            if (!_productionSlot.Started)
            {
                foreach (var entry in _productionSlot.ProductConversion.ProductSources)
                {
                    if (entry == null || entry.Product == null)
                        continue;
                    
                    int count = _productManager.GetProductCount(entry.Product.Id);
                    // Counts are per batch: 2 per run over 4 runs needs 8, so a stock of 5 is
                    // short and blocks buying if the product's price is below 0.01.
                    if (Math.Abs(entry.Product.Price) < 0.01f && count < (entry.Quantity * _productionSlot.Quantity)) // don't consider premium (real money) products here for directly buying
                        _buyAllowed = false;
                    
                    from.Add(new ProductUserCount
                        {
                            Product = entry.Product,
                            Count = entry.Quantity * _productionSlot.Quantity,
                            UserCount = count
                        });
                }
            }
        }

        if(_productionSlot.ProductConversion != null)
            SetDataWithFood(from, _productionSlot.ProductConversion.NeededFood * _productionSlot.Quantity);
        
        if(_productionSlot.ProductConversion != null)
        {
            // The result list is replaced on every update; each output is scaled by the slot
            // quantity and paired with the current stock.
            to = new List<ProductUserCount>();
            foreach (var entry in _productionSlot.ProductConversion.ProductResults)
            {
                to.Add(new ProductUserCount
                    {
                        Product = entry.Product,
                        Count = entry.Quantity * _productionSlot.Quantity,
                        UserCount = _productManager.GetProductCount(entry.Product.Id)
                    });
            }
            
            _toProductsContentProvider.UpdateData(to);
        }        
    }

    private void UpdateProduct(ProductQuantity vm, ProductUserCount data)
    {
        vm.ProductCount = data;
    }

    protected void UpdateResultProduct(ProductQuantity vm, ProductUserCount data)
    {
        // Result rows turn off the stock display, the count highlight and the background.
        vm.HighlightValidCount = false;
        vm.ShowUserCount = false;
        vm.ProductCount = data;
        vm.ShowBackground(false);
    }
}
