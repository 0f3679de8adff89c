/*
 * Hint whose condition holds while at least one RecruitingCC exists; Earliest returns 780.
 */
using System;
using System.Linq;
using UniRx;
using Zenject;

internal class HintRecruit : AbstractHint {
    [InjectAttribute]
    private ReactiveCollection<RecruitingCC> recruitables;

    public HintRecruit() : base() {
    }

    public override bool Condition() {
        return this.recruitables.Count() > 0;
    }

    public override string LocString() {
        // Picks Hint.DefeatRecruit when any recruitable still has valid enemies to defeat, and
        // Hint.Recruit otherwise.
        return !this.recruitables.Any((RecruitingCC r)=>r.ValidEnemiesToDefeat.Count()>0)? "Hint.Recruit" : "Hint.DefeatRecruit";
    }

    public override int Earliest() {
        return 780;
    }
}
