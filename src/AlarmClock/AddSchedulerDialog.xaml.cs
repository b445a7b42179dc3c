/*
 * Hosts a dialog whose time picker checks its text against an hours:minutes pattern. Once the
 * dialog is loaded, the picker's verify callback is pointed at a regex test. That test wraps the
 * match result in a HandyControl operation result.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace AlarmClock;

public partial class AddSchedulerDialog : Border
{
    /// <summary>
    /// Accepts hours 0 to 23 with an optional leading zero and exactly two minute digits, so "7:05"
    /// and "23:59" pass while "24:00" and "7:5" fail.
    /// </summary>
    private Regex regex = new Regex("^([0-1]?[0-9]|2[0-3]):[0-5][0-9]$");

    public AddSchedulerDialog()
    {
        InitializeComponent();

        this.Loaded += AddSchedulerDialog_Loaded;
    }

    [System.Security.Permissions.ReflectionPermission(System.Security.Permissions.SecurityAction.LinkDemand)]
    private void AddSchedulerDialog_Loaded(object sender, RoutedEventArgs e)
    {
        tpTimer.VerifyFunc = VerifyTimeFormat;
    }

    private HandyControl.Data.OperationResult<bool> VerifyTimeFormat(string content)
    {
        var verify = regex.IsMatch(content);

        return new HandyControl.Data.OperationResult<bool>()
        {
            Data = verify,
        };
    }

}
