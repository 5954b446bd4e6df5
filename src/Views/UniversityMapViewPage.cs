/*
 * A campus map page that lets the user pick a destination or, when logged in, search for a
 * classroom, then opens the device's map app with walking directions to it. The constructor builds
 * a view model for the campus code, binds it, sets the texts and title, and fills the picker from
 * the view model's listAddresses. Both go buttons find coordinates by matching a name against
 * listAddresses and then call NavigateTo. Classroom search and selection store a building letter
 * in _building. btnGoClassroom_Clicked turns that letter into an address name through Building.
 */
using CommunityToolkit.Maui.Views;
using MiroLia.Resources.Strings;
using MiroLia.UniversityMap.Models;
using MiroLia.UniversityMap.ViewModel;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MiroLia.Views;

public partial class UniversityMapViewPage : ContentPage
{
	UniversityMapViewModel _universityMapViewModel;
	double _latitude;
	double _longitude;
	public List<ListClassroom> listClassrooms {  get; set; }
	/// <summary>
	/// First character of a classroom name, set by searchBar_TextChanged or
	/// collectionClassroom_SelectionChanged and reset to empty on every search change; while empty,
	/// btnGoClassroom_Clicked returns without navigating.
	/// </summary>
	string _building = "";

    /// <summary>
    /// sede is the campus code used for the view model and title; loggin decides whether classroom
    /// search is shown. InitializeComponent must run first because the later calls use the named
    /// controls.
    /// </summary>
    public UniversityMapViewPage(string sede, bool loggin)
	{
		InitializeComponent();

		_universityMapViewModel = new UniversityMapViewModel(sede);
		BindingContext = _universityMapViewModel;

		InitializeLabels(loggin);
		SetTitle(sede);
		FillPicker(sede);
	}
	/// <summary>
	/// Uses the last known position if there is one, otherwise asks for a medium-accuracy fix with
	/// a 30-second timeout. On a null result or an exception it shows an alert. Every path refills
	/// the picker.
	/// </summary>
	async void validateAuthGeolocation(string sede)
    {
        try
        {
            var location = await Geolocation.GetLastKnownLocationAsync();
            if (location == null)
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(30));
                location = await Geolocation.GetLocationAsync(request);
            }

            if (location == null)
            {
                FillPicker(sede);
                await DisplayAlert("Mapa Universitario", "No se ha podido obtener su ubicación actual, por favor verifique que tiene activada la ubicaión en su teléfono móvil.", "Ok");
            }
            else
            {
                _latitude = location.Latitude;
                _longitude = location.Longitude;

                FillPicker(sede);
            }
        }
        catch (Exception)
        {
            await DisplayAlert("Mapa Universitario", "No se ha podido obtener su ubicación actual, por favor verifique que tiene activada la ubicaión en su teléfono móvil.", "Ok");
            FillPicker(sede);
        }
    }
	void InitializeLabels(bool loggin)
    {
		// The classroom search toggle and the "or" label are made visible only for logged-in
		// users; otherwise they keep their markup visibility.
		if(loggin)
        {
			classroomSearch.IsVisible = true;
			orLbl.IsVisible = true;
        }
		lblTo.Text = AppResources.SelectDestination;
		pickerTo.Title = AppResources.SelectTitle;
		btnGo.Text = AppResources.GoLbl;
		orLbl.Text = AppResources.OrSearchLbl;
		classroomSearch.Text = AppResources.SearchClassroomBtn;
		descriptionLbl.Text = AppResources.DescriptionSearchLbl;
		searchBar.Placeholder = AppResources.PlaceholderSearch;
		btnGoClassroom.Text = AppResources.GoLbl;
    }
	void SetTitle(string sede)
    {
		// Any code other than "SP", null included, gets the Heredia title.
		if (sede == "SP")
			lblTitle.Text = AppResources.SanPedroCenter;
		else
			lblTitle.Text = AppResources.HerediaCenter;
	}
	void FillPicker(string sede)
	{
        // The picker shows each Address by its name property.
        pickerTo.ItemsSource = _universityMapViewModel.listAddresses;
        pickerTo.ItemDisplayBinding = new Binding("name");
    }

    private async void btnGo_Clicked(object sender, EventArgs e)
    {
		if (pickerTo.SelectedIndex == -1)
        {
			return;
        }

        try
        {
            double latitudeTo = 0;
            double longitudeTo = 0;

            // If several addresses share the selected name, the loop keeps the last one's
            // coordinates; if none match, 0,0 is used.
            var address = pickerTo.SelectedItem as Address;
            string selectedTo = address.name;
            var listAddressFiltered = _universityMapViewModel.listAddresses.Where(x => x.name == selectedTo);
            foreach (var to in listAddressFiltered)
            {
                latitudeTo = to.latitude;
                longitudeTo = to.longitude;
            }

			// The label passed to the map app is the same whatever destination is picked.
			await NavigateTo(latitudeTo, longitudeTo, "Campus Norte");
        }
        catch (Exception)
        {
            await DisplayAlert("Error", AppResources.ErrorOpeningLocations, "Ok");
        }
    }

    private void btnTo_Clicked(object sender, EventArgs e)
    {
        if (pickerTo.SelectedIndex == -1)
            return;

		var address = pickerTo.SelectedItem as Address;
		// Opens a popup showing the selected address's image.
		this.ShowPopup(new ImageCampusPopUp(address.image));
    }

    private void pickerTo_SelectedIndexChanged(object sender, EventArgs args)
    {
        if (pickerTo.SelectedIndex == -1)
		{
			btnTo.IsVisible = false;
			return;
		}

        var address = pickerTo.SelectedItem as Address;
        // The image button appears only for addresses whose visible flag is true.
        btnTo.IsVisible = address.visible;
    }
	void classroomSearch_Clicked(object sender, EventArgs e)
    {
		// Switches between the destination frame and the classroom list, and swaps the toggle text
		// between the search and hide captions.
		if (stkClassrooms.IsVisible)
		{
			frmBusqueda.IsVisible = true;
			stkClassrooms.IsVisible = false;
			orLbl.IsVisible = true;
			classroomSearch.Text = AppResources.SearchClassroomBtn;
		}
		else
		{
			orLbl.IsVisible = false;
			frmBusqueda.IsVisible = false;
            stkClassrooms.IsVisible = true;
			classroomSearch.Text = AppResources.HideSearchClassroomBtn;
        }
    }
    /// <summary>
    /// The same toggle as classroomSearch_Clicked, run from a tap gesture.
    /// </summary>
    private void classroomSearchTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        if (stkClassrooms.IsVisible)
        {
            frmBusqueda.IsVisible = true;
            stkClassrooms.IsVisible = false;
            orLbl.IsVisible = true;
            classroomSearch.Text = AppResources.SearchClassroomBtn;
        }
        else
        {
            orLbl.IsVisible = false;
            frmBusqueda.IsVisible = false;
            stkClassrooms.IsVisible = true;
            classroomSearch.Text = AppResources.HideSearchClassroomBtn;
        }
    }
    void searchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        SearchBar search = (SearchBar)sender;

		// Case-sensitive prefix match on name, number or floor. The query is lazy, so Count and
		// FirstOrDefault below each run it again over listClassrooms.
		var listFiltered = _universityMapViewModel.listClassrooms.Where(x => x.name.StartsWith(search.Text) || x.number.StartsWith(search.Text) || x.floor.StartsWith(search.Text));

		collectionClassroom.ItemsSource = listFiltered;

		_building = "";

		// A building is taken only when exactly one classroom matches; a single match named "C12"
		// gives _building "C".
		if(listFiltered.Count() == 1)
        {
			_building = listFiltered.FirstOrDefault().name.Substring(0, 1);
        }
    }

    private async void btnGoClassroom_Clicked(object sender, EventArgs e)
    {
        if (_building == "")
            return;

        double latitudeTo = 0;
        double longitudeTo = 0;

		// The letter is uppercased and mapped to an address name. A letter Building does not know
		// gives "", no address matches, and navigation goes to 0,0.
		var building = Building(_building.ToUpper());

        var listAddressFiltered = _universityMapViewModel.listAddresses.Where(x => x.name == building);
        foreach (var to in listAddressFiltered)
        {
            latitudeTo = to.latitude;
            longitudeTo = to.longitude;
        }

        try
        {
            await NavigateTo(latitudeTo, longitudeTo, "Campus Norte");
        }
        catch (Exception)
        {
            await DisplayAlert("Error", AppResources.ErrorOpeningLocations, "Ok");
        }
    }

    public async Task NavigateTo(double latitude, double longitude, string name)
    {
        Microsoft.Maui.Devices.Sensors.Location location = new Microsoft.Maui.Devices.Sensors.Location(latitude, longitude);
        MapLaunchOptions options = new MapLaunchOptions { Name = name, NavigationMode = NavigationMode.Walking };
        // Opens the platform map app at the coordinates in walking mode, labelled with name.
        await Map.OpenAsync(location, options);
    }

    void collectionClassroom_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		var selectedName = (e.CurrentSelection.FirstOrDefault() as ListClassroom)?.name;
		var selectedFloor = (e.CurrentSelection.FirstOrDefault() as ListClassroom)?.floor;

		// Clearing the selection gives a null name, so the list and _building stay as they are.
		if (string.IsNullOrEmpty(selectedName))
			return;

		_building = selectedName.Substring(0, 1);
        // Narrows the list to entries with the same name and floor as the selection.
        var listClassroomsFiltered = _universityMapViewModel.listClassrooms.Where(x => x.name == selectedName && x.floor == selectedFloor);
		collectionClassroom.ItemsSource = listClassroomsFiltered;
    }

    /// <summary>
    /// Maps an uppercase building letter to the address name used in listAddresses, for example "S"
    /// to "STEM Center". Any letter not listed, such as "E", returns an empty string.
    /// </summary>
    public string Building(string data)
    {
		string buildingResult = "";

        switch (data)
        {
			case "A":
				buildingResult = "Edificio A";
				break;
			case "B":
				buildingResult = "Edificio B";
				break;
			case "C":
				buildingResult = "Edificio C";
				break;
			case "D":
                buildingResult = "Edificio D";
                break;
			case "F":
				buildingResult = "Edificio F";
				break;
			case "G":
				buildingResult = "Edificio G";
				break;
			case "S":
				buildingResult = "STEM Center";
				break;
		}
        return buildingResult;
    }
}
