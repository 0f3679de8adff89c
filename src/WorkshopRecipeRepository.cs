/*
 * A single shared list of workshop recipes with two queries. One returns the recipes whose parsed
 * outputs include a type's name. The other turns the recipes a workshop can produce into Recipe
 * objects with resolved types, looking up the type repository lazily on first use.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;


[Bind(Bind.From.New, Bind.As.Single)]
public class WorkshopRecipeRepository : List<WorkshopRecipeInfo>
{
    [Inject]
    private Lazy<ObjectTypeRepo> objectTypeRepo;

    public IEnumerable<WorkshopRecipeInfo> RecipesToProduce(ObjectType type)
    {
        return this.Where(r => r.Outputs.ParseRecipieString().Contains(type.name));
    }

    public IEnumerable<Recipe> RecipiesForWorkshop(AbstractWorkshopInfo workshopInfo)
    {
        // Only the first parsed output becomes the output; the query is deferred, so parsing and
        // lookups repeat on each enumeration.
        return this.Where(workshopInfo.CanProduceRecipie).Select(t =>
            {
                return new Recipe
                {
                    inputs = t.Inputs.ParseRecipieString().Select(objectTypeRepo.Value.Get).ToArray(),
                    output = t.Outputs.ParseRecipieString().Select(objectTypeRepo.Value.Get).FirstOrDefault(),
                    buildtime = t.ProductionTime
                };
            });
    }
}
