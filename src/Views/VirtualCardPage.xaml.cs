/*
 * Shows a student's virtual card: the constructor reads the signed-in email from the running App,
 * asks the view model for that student, fills the name, ID, career and photo views, and puts the
 * same email into the QR barcode.
 */
using MiroLia.VirtualCard.Models;
using MiroLia.VirtualCard.ViewModels;

namespace MiroLia.Views;

public partial class VirtualCardPage : ContentView
{
    private VirtualCardViewModels _virtualCardViewModels;
    private string _student_GUID = "";
    private string _userEmail = string.Empty;

    public VirtualCardPage()
	{
        InitializeComponent();
        _virtualCardViewModels = new VirtualCardViewModels();

        BindingContext = _virtualCardViewModels;
        // This is read before both fill calls, since each of them uses the email.
        _userEmail = (Application.Current as App).UserEmail;
        FillStudentData();
        FillBarCode();
    }

    private void FillBarCode()
    {
        QrCode.Barcode = this._userEmail;
    }

    private void FillStudentData()
    {
        try
        {
            EStudent eStudent = new EStudent();
            eStudent = _virtualCardViewModels.SetStudentData(_userEmail);
            lblName.Text = eStudent.name;
            lblId.Text = "I.D. " + eStudent.iD_Number;
            _student_GUID = eStudent.student_GUID;
            lblCareer.Text = eStudent.Description_Official_Documents;

            // A null or empty picture shows the bundled no-profile image; otherwise the text is
            // decoded from base64.
            if (string.IsNullOrEmpty(eStudent.picture))
            {
                imgProfile.Source = ImageSource.FromStream(() =>
                {
                    return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("MiroLia.Resources.Images.no_profile.png");
                });
            }
            else
            {
                imgProfile.Source = ImageSource.FromStream(() =>
                {
                    // This decode runs when the image asks for its stream, so it runs outside this
                    // try block.
                    return new MemoryStream(Convert.FromBase64String((eStudent.picture)));
                });
            }
        }
        catch (Exception e)
        {
            // Errors are only logged, and views set before the failure keep their new values.
            Console.WriteLine(e.Message);
            return;
        }
    }
}
