/*
 * Contract that takes a list of offer templates and buys a single offer template.
 */
namespace Quatatia.Alvario.PrimeDay
{
  using System.Collections.Generic;

  public interface IPrimeDayManager
  {
    void SetPrimeDayOffers(List<VOPrimeDayOfferTemplate> templates);

    void BuyOffer(VOPrimeDayOfferTemplate template);
  }
}
