using UnityEngine;

namespace Jallerio.ID5.UI.Dialogs
{
    /// <summary>
    /// リソースのダウンロードダイアログ(DefaultDialog.ShowResourceDownloaderDialogで出す)
    /// </summary>
    public class ResourceDownloaderDialog : MonoBehaviour
    {
    }
}

// DefaultDialogが参照する名前空間(中のクラスはこのプロジェクトにはない)
namespace Jallerio.ID5.Local { }
namespace Jallerio.ID5.AppInfo { }
namespace Jallerio.Remake.UI.Dialog { }
