/*
 * Modal panel whose button identifier is the fixed string ProductionTree.
 */
using Zenject;
using UnityEngine.UI;

public class ProductionTreeWindowCC : ModalPanel
{
    public override string ButtonID()
    {
        return "ProductionTree";
    }
}
