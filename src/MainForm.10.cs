// SKELETON
namespace AVGTOOL { public partial class MainForm { private void InitializeComponent() { } } }
