/*
 * Hint whose condition holds while TagRepo.Drink holds no objects; its text key is Hint.Drink and
 * Earliest returns 480.
 */
using System.Linq;
using UniRx;
using Zenject;

internal class HintDrink : AbstractHint {
    [InjectAttribute]
    private TagRepo tagRepo;

    public HintDrink() : base() {
    }

    public override bool Condition() {
        return this.tagRepo.Drink.Count() == 0;
    }

    public override string LocString() {
        return "Hint.Drink";
    }

    public override int Earliest() {
        return 480;
    }
}
