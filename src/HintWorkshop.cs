/*
 * Hint whose condition holds while no ManualWorkshopCC exists; its text key is Hint.Workshop and
 * Earliest returns 900.
 */
using System.Linq;
using UniRx;
using Zenject;

internal class HintWorkshop : AbstractHint {
    [InjectAttribute]
    private ReactiveCollection<ManualWorkshopCC> workshops;

    public HintWorkshop() : base() {
    }

    public override bool Condition() {
        return this.workshops.Count() == 0;
    }

    public override string LocString() {
        return "Hint.Workshop";
    }

    public override int Earliest() {
        return 900;
    }
}
