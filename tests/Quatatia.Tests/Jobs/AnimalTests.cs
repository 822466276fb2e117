using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Animals.Feed;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class AnimalTests
    {
        private readonly StartedGame _game;

        public AnimalTests(StartedGame game)
        {
            _game = game;
        }

        private GameEntity Entity<T>()
        {
            return _game.Get<IInstanceManager>().Own.EntityManager.GetEntities().First(e => e.HasModule<T>());
        }

        // Job 33: the products of the animal food category are the food an animal's feed types name; other
        // products are no food.
        [Fact]
        public void AnimalFoodIsTheProductsOfTheFeedTypes()
        {
            var food = _game.Get<IAnimalFoodManager>();
            var products = _game.Get<IProductManager>();

            Assert.Equal(new[] { "product_hay" }, food.GetTemplatesForFoodTypes(new[] { "straw", "meat" }).Select(t => (string)((VOAnimalFoodTemplate)t).Id));
            Assert.Empty(food.GetTemplatesForFoodTypes(new[] { "meat" }));
            Assert.True(food.IsAnimalFood(products.GetTemplate("product_hay")));
            Assert.False(food.IsAnimalFood(products.GetTemplate("product_berries")));
        }
    }
}
