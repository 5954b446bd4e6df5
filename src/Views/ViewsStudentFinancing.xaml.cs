/*
 * Builds a page and binds its XAML to a new StudentFinancingViewModels instance that the page
 * holds.
 */
using MiroLia.StudentFinancing.ViewModel;
namespace MiroLia.Views;
public partial class StudentFinancing : ContentPage
{
    private StudentFinancingViewModels _studentFinancingViewModels;
    public StudentFinancing()
	{
        _studentFinancingViewModels = new StudentFinancingViewModels();
        // The context is set before the XAML loads, so bindings find it when created.
        BindingContext = _studentFinancingViewModels;
		InitializeComponent();
	}
}
