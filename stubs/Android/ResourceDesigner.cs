// Stand-in for the resource designer that the Android build generates from the app's resources: the ids of the
// layout and of each view in Resources/layout/activity_main.xml.
namespace _Microsoft.Android.Resource.Designer
{
    public partial class ResourceConstant
    {
        public partial class Layout
        {
            public const int activity_main = 0x7f0b0000;
        }

        public partial class Id
        {
            public const int button1 = 0x7f080001;
            public const int button2 = 0x7f080002;
            public const int imageView1 = 0x7f080003;
            public const int seekBar1 = 0x7f080004;
            public const int spinner1 = 0x7f080005;
            public const int spinner2 = 0x7f080006;
            public const int textView1 = 0x7f080007;
            public const int textView2 = 0x7f080008;
            public const int textView3 = 0x7f080009;
            public const int textView5 = 0x7f08000a;
            public const int textView6 = 0x7f08000b;
        }
    }
}
