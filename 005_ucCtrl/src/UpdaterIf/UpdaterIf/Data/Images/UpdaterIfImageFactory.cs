namespace ucCtrl.UpdaterIf.UpdaterIf.Data.Images
{
}
