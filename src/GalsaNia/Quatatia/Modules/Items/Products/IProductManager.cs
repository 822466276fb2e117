/*
 * Contract for the user's warehouse and the product catalogue. It covers querying, growing,
 * shrinking and buying warehouse space, adding and removing user products, and looking up product
 * templates by id or skin. Extenders registered through RegisterProductInfoHandler supply template
 * and product extension data. Because it extends IInitializable, implementations take part in that
 * initialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IProductManager : IInitializable
  {
    IWarehouseData GetWarehouse();
    /// <summary>
    /// Takes the whole batch of product counts and answers with one bool for all of them together.
    /// </summary>
    bool HasWarehouseSpace(IEnumerable<ProductCount> productsToAdd);
    /// <summary>
    /// Increase the Warehouse size 
    /// Increased warehouse space
    /// </summary>
    void IncreaseWarehouseSpace(int amount);
    /// <summary>
    /// Counterpart to IncreaseWarehouseSpace, taking the amount to remove.
    /// </summary>
    void DecreaseWarehouseSpace(int amount);
    void BuyWarehouseSpace();
    void ShowNoSpaceLeftMessage();
    void RegisterProductInfoHandler(IProductTemplateExtender handler);
    /// <summary>
    /// Batched change records, unlike AddProduct and RemoveProduct below, which take one template
    /// and an amount each.
    /// </summary>
    void UpdateProducts(ProductsChanged productsChanged);
    void RemoveProducts(List<ProductChanged> productsChanged);
    void AddProduct(IProductTemplate product, int amount);
    void RemoveProduct(IProductTemplate product, int amount);
    /// <summary>
    /// Takes a resource name, an any flag, a count and a callback named execute.
    /// </summary>
    void ValidatePremiumResource(string name, bool any, uint count, Action execute);
    IProductTemplate GetTemplate(string templateId);
    IProductTemplate GetTemplateBySkin(string skinName);
    IEnumerable<IProductTemplate> GetTemplates();
    int GetProductCount(string templateId);
    //GetList of missing products to get to neededProducts
    IEnumerable<ProductCount> GetMissingProducts(IEnumerable<ProductCount> neededProducts);
    /// <summary>
    /// Returns the whole product state as one response object.
    /// </summary>
    GetProductsResponse GetProductsResponse();
  }
}
