/*
 * Payment manager contract covering buy options by identifier, completion prices, request
 * execution, reward lookup by MongoId and the payments made in the session.
 */
namespace GalsaNia.Quatatia.Payment {
  using System.Collections.Generic;
  using Modules.Mongo;
  using Requests;
  using Alvario;
  
  public interface IPaymentManager {
    IPrice GetBuyOption(string identifier);

    bool HasBuyOption(string identifier);

    /// <summary>
    /// Both overloads default amount to 1. This one takes an IAccelerateable where the other takes
    /// the float price directly.
    /// </summary>
    IPrice GetCompletionPrice(IAccelerateable template, int elapsedTime, int duration, int amount = 1);
    IPrice GetCompletionPrice(float completionPrice, int elapsedTime, int duration, int amount = 1);
    
    void ExecuteRequest(IPaymentRequest request);

    VOPaymentReward GetPaymentReward(MongoId id);
    
    List<VOUserPayment> PaymentsInSession { get;}

  }

}
