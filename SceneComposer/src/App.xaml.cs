using System.Windows;
using System.Windows.Controls;

using ViewModelTools;

namespace SceneComposer
{
    public partial class App
    {
    }
}
