/*
 * Building type data whose InstantiationType names AutoFarmCC as the controller to create.
 */
using System;
using UniRx;
using UnityEngine;
using Vexe.Runtime.Extensions;

public class AutoFarmInfo : PickerInfo
{
    public override Type InstantiationType
    {
        get { return typeof(AutoFarmCC); }
    }
}
