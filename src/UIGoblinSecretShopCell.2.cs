/*
 * Sets up one goblin secret shop cell: Awake creates its StringBuilder and binds the buy button to
 * OnClickBuy, replacing any earlier listeners.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class UIGoblinSecretShopCell : MonoBehaviour
{
    // Unity Event
    private void Awake()
    {
        _sb = new StringBuilder();

        _btnBuy.onClick.RemoveAllListeners();
        _btnBuy.onClick.AddListener(() => { OnClickBuy(); });
    }

    private void SetProduct()
    {
    }

    public void OnClickBuy()
    {
    }
}
