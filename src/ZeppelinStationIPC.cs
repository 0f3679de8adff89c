/*
 * Shows an info panel for one zeppelin station: a title, a follow button, a logistics status row
 * and a rule below it. The row's color and localized text are recomputed on every EveryHalfSecond
 * signal, from LogisticsSystemStatusUtil for the station set by Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using ModestTree; using Zenject;

public class ZeppelinStationIPC : AbstractIPC
{
  public ZeppelinStationCC selectedStation;
  [Inject] readonly UIRepo uiRepo;
  [Inject] readonly Localization localization;
  [Inject] readonly LogisticsSystemStatusUtil logisticsSystem;
  [Inject] readonly Signal.EveryHalfSecond everyHalfSecond;
  
  public override void Initialize(object o)
  {
    // No signal is fired here; the status row catches up on the next half-second tick.
    selectedStation = (ZeppelinStationCC)o;
  }

  public override void UpdateUI()
  {    
    uiRepo.Title(gameObject).UIText("Zeppelin Station");
    AddFollowButton(gameObject);
    AddLogisticsStatus();
  }

  private void AddLogisticsStatus()
  {
    uiRepo.ButtonLabelIcon(gameObject).UIIcon("Logistics").UIColorImage(everyHalfSecond,() => logisticsSystem.GetStatusColor(selectedStation)) .UIText(everyHalfSecond,() => localization.Get(logisticsSystem.GetStatus(selectedStation))).UITooltip(()=>new TooltipInfo("UI.LogisticsSystem"));          
    uiRepo.HR(gameObject);    
  }
}
