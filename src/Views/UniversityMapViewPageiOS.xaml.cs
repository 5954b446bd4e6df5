using MiroLia.UniversityMap.Models;
using MiroLia.UniversityMap.ViewModel;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using MiroLia.Resources.Strings;
using MiroLia.Services;

namespace MiroLia.Views;

public partial class UniversityMapViewPageiOS : ContentPage
{
    UniversityMapViewModel _universityMapViewModel;
    private List<Address> listAddresses { get; set; }
    double _latitude = 0;
    double _longitude = 0;
    private string _building = "";
    private CancellationTokenSource cts;

    // Constructor of the page
    public UniversityMapViewPageiOS(string sede, bool loggin)
    {
        InitializeComponent();
        // Gets the ViewModel to be able to access the database
        _universityMapViewModel = new UniversityMapViewModel(sede);
        // Gets the binding context for the View
        this.BindingContext = _universityMapViewModel;

        // Labels assignment
        InitializeLabels(loggin);

        // Get the user's current location
        _ = GetCurrentLocation();
        // Check if the user have denied or allowed the use of GPS location
        validateAuthGeolocation(sede);

        // Sets the title of the page
        SetTitle(sede);
    }

    // Checks if the user has activated the use of gps in the app 
    async void validateAuthGeolocation(string sede)
    {
        try
        {
            // The cached position is tried first so the pickers can fill without waiting; a fresh
            // fix with a 30 second timeout is requested only when no cached position exists.
            var location = await Geolocation.GetLastKnownLocationAsync();
            if (location == null)
            {
                location = await Geolocation.GetLocationAsync(new GeolocationRequest
                {
                    DesiredAccuracy = GeolocationAccuracy.Medium,
                    Timeout = TimeSpan.FromSeconds(30)
                });
            }

            // The pickers are filled on every path, including no position and the catch block, so
            // the page always gets its building list even without GPS.
            if (location == null)
            {
                // Fills the pickers with the buildings 
                FillPicker(sede);
                await DisplayAlert("Mapa Universitario", "No se ha podido obtener su ubicación actual, por favor verifique que tiene activada la ubicaión en su teléfono móvil.", "Ok");
                return;
            }

            // These fields are the page's only record of the user's position. FillPicker and
            // btnGoClassroom_Clicked read them, so they must be set before FillPicker runs.
            _latitude = location.Latitude;
            _longitude = location.Longitude;

            // Fills the pickers with the buildings 
            FillPicker(sede);
        }
        catch (Exception ex)
        {
            await DisplayAlert("Mapa Universitario", "No se ha podido obtener su ubicación actual, si usted está experimentando problemas comuníquese a appsoporte@campus.example ", "Ok");
            // Filla the pickers with the buildings 
            FillPicker(sede);
        }
    }

    void SetTitle(string sede)
    {
        // Any value other than "SP" gets the Heredia title.
        if (sede == "SP")
        {
            lblTitle.Text = AppResources.SanPedroCenter;
        }
        else
        {
            lblTitle.Text = AppResources.HerediaCenter;
        }
    }

    // Initialize labels
    void InitializeLabels(bool loggin)
    {
        // The classroom search controls start hidden in XAML and are shown only for a logged-in
        // user.
        if (loggin)
        {
            classroomSearch.IsVisible = true;
            orLbl.IsVisible = true;
        }

        lblFrom.Text = AppResources.SelectStartingPoint;
        pickerFrom.Title = AppResources.SelectTitle;

        lblTo.Text = AppResources.SelectDestination;
        pickerTo.Title = AppResources.SelectTitle;

        btnGo.Text = AppResources.GoLbl;
        orLbl.Text = AppResources.OrSearchLbl;
        classroomSearch.Text = AppResources.SearchClassroomBtn;
        descriptionLbl.Text = AppResources.DescriptionSearchLbl;
        searchBar.Placeholder = AppResources.PlaceholderSearch;
        btnGoClassroom.Text = AppResources.GoLbl;
    }

    // Fills the pickers with the buildings 
    void FillPicker(string sede)
    {
        listAddresses = new List<Address>();
        // Addresses list to fill the pickers
        listAddresses = _universityMapViewModel.GetAddresses(sede);

        // Adds current user location using GPS
        if (_latitude != 0)
        {
            // An empty image keeps the plan button hidden when this entry is selected.
            listAddresses.Add(new Address
            {
                name = AppResources.CurrentLocation,
                latitude = _latitude,
                longitude = _longitude,
                image = "",
                visible = false,
            });
        }

        // Fills the picker
        pickerFrom.ItemsSource = listAddresses;
        pickerFrom.ItemDisplayBinding = new Binding("name");

        // Modifies the list for the second picker
        var to = listAddresses.Where(x => x.name != AppResources.CurrentLocation).ToList();
        // The destination list is a separate filtered copy, so pickerFrom keeps its full list.
        pickerTo.ItemsSource = to;
        pickerTo.ItemDisplayBinding = new Binding("name");
    }

    // Goes to the webView with the route to follow
    private async void btnGo_Clicked(object sender, EventArgs e)
    {
        // Both a start and a destination are required before a route is built.
        if (pickerFrom.SelectedIndex == -1 || pickerTo.SelectedIndex == -1)
        {
            return;
        }

        var fromObject = pickerFrom.SelectedItem as Address;
        var toObject = pickerTo.SelectedItem as Address;
        string from = fromObject.name;
        string to = toObject.name;

        double latitudeFrom = 0;
        double longitudeFrom = 0;
        double latitudeTo = 0;
        double longitudeTo = 0;

        // Gets the latitude and longitude of the selected building
        foreach (var item in listAddresses.Where(x => x.name == from))
        {
            latitudeFrom = item.latitude;
            longitudeFrom = item.longitude;
        }

        foreach (var item in listAddresses.Where(x => x.name == to))
        {
            latitudeTo = item.latitude;
            longitudeTo = item.longitude;
        }

        // double.ToString follows the current culture, which may use a decimal comma. Replacing it
        // keeps commas only as lat/lon separators; for example, "9,93" becomes "9.93", giving
        // "9.93,-84.05".
        string url = $"{OSMUrl.Url2}{latitudeFrom.ToString().Replace(",", ".")},{longitudeFrom.ToString().Replace(",", ".")}/{latitudeTo.ToString().Replace(",", ".")},{longitudeTo.ToString().Replace(",", ".")}/data=!3m1!4b1!4m2!4m1!3e2?hl=es";
        await Navigation.PushAsync(new WebView(url),true);
    }

    // Show up the image button with the building map
    private void pickerFrom_SelectedIndexChanged(object sender, EventArgs args)
    {
        // The plan button is shown only for an address with an image; -1 means nothing is
        // selected.
        if (pickerFrom.SelectedIndex == -1)
        {
            btnFrom.IsVisible = false;
            return;
        }
        var item = pickerFrom.SelectedItem as Address;
        if (String.IsNullOrEmpty(item.image))
        {
            btnFrom.IsVisible = false;
            return;
        }

        btnFrom.IsVisible = true;
    }

    // Show up the image button with the building map
    private void pickerTo_SelectedIndexChanged(object sender, EventArgs args)
    {
        if (pickerTo.SelectedIndex == -1)
        {
            btnTo.IsVisible = false;
            return;
        }

        var item = pickerTo.SelectedItem as Address;
        if (String.IsNullOrEmpty(item.image))
        {
            btnTo.IsVisible = false;
            return;
        }

        btnTo.IsVisible = true;
    }

    // Opens the popUp with the image map to view
    private void btnFrom_Clicked(object sender, EventArgs e)
    {
        if (pickerFrom.SelectedIndex == -1)
        {
            return;
        }
        var item = pickerFrom.SelectedItem as Address;

        this.ShowPopup(new ImageCampusPopUp(item.image));
    }

    private void btnTo_Clicked(object sender, EventArgs e)
    {
        if (pickerTo.SelectedIndex == -1)
        {
            return;
        }

        var item = pickerTo.SelectedItem as Address;
    }

    // Set the visibility of the required UI options
    private void classroomSearch_Clicked(object sender, EventArgs e)
    {
        // Toggles between the building pickers and classroom search, so only one of frmBusqueda
        // and stkClassrooms is visible at a time.
        if (stkClassrooms.IsVisible)
        {
            // Show up address search options
            frmBusqueda.IsVisible = true;
            stkClassrooms.IsVisible = false;
            orLbl.IsVisible = true;
            classroomSearch.Text = AppResources.SearchClassroomBtn;
        }
        else
        {
            // Hides the address search otions
            orLbl.IsVisible = false;
            frmBusqueda.IsVisible = false;
            stkClassrooms.IsVisible = true;
            classroomSearch.Text = AppResources.HideSearchClassroomBtn;
        }
    }

    // Set the visibility of the required UI options
    private void classroomSearchTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        if (stkClassrooms.IsVisible)
        {
            // Show up address search options
            frmBusqueda.IsVisible = true;
            stkClassrooms.IsVisible = false;
            orLbl.IsVisible = true;
            classroomSearch.Text = AppResources.SearchClassroomBtn;
        }
        else
        {
            // Hides the address search otions
            orLbl.IsVisible = false;
            frmBusqueda.IsVisible = false;
            stkClassrooms.IsVisible = true;
            classroomSearch.Text = AppResources.HideSearchClassroomBtn;
        }
    }

    // Search change event of the search bar 
    private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        var searchBar = (SearchBar)sender;
        // A classroom matches when its name starts with the text as typed or in lower case. The
        // SearchBar also applies TextTransform="Lowercase".
        var list = _universityMapViewModel.listClassrooms.Where(x => x.name.StartsWith(searchBar.Text) || x.name.StartsWith(searchBar.Text.ToLower()));
        collectionClassroom.ItemsSource = list;
        // _building is reset on every keystroke and set only when exactly one classroom matches,
        // so the Go button acts only on a unique result.
        _building = "";
        // If the list contains one result the letter of the building is given for the URI 
        if (list.Count() == 1)
        {
            // The first character of the classroom name is taken as the building letter; "A101"
            // gives "A".
            _building = list.FirstOrDefault().name.Substring(0, 1);
        }
    }

    // Redirects to the webView to see the route to the classroom
    private async void btnGoClassroom_Clicked(object sender, EventArgs e)
    {
        // Empty means there is neither a single search match nor a selected classroom.
        if (_building == "")
        {
            return;
        }
        // Without the device position (FillPicker reads 0 the same way) there is no start point,
        // so no route is built from 0,0.
        if (_latitude == 0)
        {
            await DisplayAlert("Mapa Universitario", "No se ha podido obtener su ubicación actual, por favor verifique que tiene activada la ubicaión en su teléfono móvil.", "Ok");
            return;
        }
        double latitud = 0;
        double longitud = 0;

        // Building returns "" for a letter it doesn't know, so no address matches and the
        // destination stays at 0,0.
        var BuildingClassroomResult = Building(_building.ToUpper());

        // Gets the geo location of the building with the classroom
        foreach (var item in _universityMapViewModel.listAddresses.Where(x => x.name == BuildingClassroomResult))
        {
            latitud = item.latitude;
            longitud = item.longitude;
        }

        // The start point is always the device position stored by validateAuthGeolocation, never
        // the pickerFrom selection.
        string url = $"{OSMUrl.Url2}{_latitude.ToString().Replace(",", ".")},{_longitude.ToString().Replace(",", ".")}/{latitud.ToString().Replace(",", ".")},{longitud.ToString().Replace(",", ".")}/data=!3m1!4b1!4m2!4m1!3e2?hl=es";
        await Navigation.PushAsync(new WebView(url), true);
    }

    // Selection changed event of the collectionview on the building classroom list
    private void collectionClassroom_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selectedClassroom = e.CurrentSelection.FirstOrDefault() as ListClassroom;
        // The selection becomes null when it is cleared, for example after ItemsSource is replaced
        // below.
        if (selectedClassroom == null)
        {
            return;
        }
        var classroom = selectedClassroom.name;
        var floor = selectedClassroom.floor;
        // Selecting a classroom sets the building letter the same way a single search match does.
        _building = classroom.Substring(0, 1);
        // The list is narrowed to the entries matching the chosen name and floor.
        var classroomsFiltered = _universityMapViewModel.listClassrooms.Where(x => x.name == classroom && x.floor == floor);
        collectionClassroom.ItemsSource = classroomsFiltered;
    }

    // Converts the letter of the building to full name of the building
    public string Building(string data) 
    {
        string BuildingResult = "";
        // Only these letters map to an address name; any other input returns "". The result must
        // equal an address name exactly, because it is matched with ==.
        switch (data) 
        {
            case "A":
                BuildingResult = "Edificio A";
                    break;
            case "B":
                BuildingResult = "Edificio B";
                break;
            case "C":
                BuildingResult = "Edificio C";
                break;
            case "D":
                BuildingResult = "Edificio D";
                break;
            case "F":
                BuildingResult = "Edificio F";
                break;
            case "G":
                BuildingResult = "Edificio G";
                break;
            case "S":
                BuildingResult = "STEM Center";
                break;
        }
        return BuildingResult;
    }

    async Task GetCurrentLocation()
    {
        try
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

            // A new token source is made for each request so OnDisappearing can cancel the one in
            // flight.
            cts = new CancellationTokenSource();
            var location = await Geolocation.GetLocationAsync(request, cts.Token);

            // The position found here is only logged; the coordinates used for routes come from
            // validateAuthGeolocation.
            if (location != null)
                Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            // Handle not supported on device exception
            await DisplayAlert("Mensaje", "Handle not supported on device exception", "Ok");
        }
        catch (FeatureNotEnabledException fneEx)
        {
            // Handle not enabled on device exception
            await DisplayAlert("Mensaje", "Handle not enabled on device exception", "Ok");
        }
        catch (PermissionException pEx)
        {
            // Handle permission exception
            await DisplayAlert("Mensaje", "Handle permission exception", "Ok");
        }
        catch (Exception ex)
        {
            // Unable to get location
            await DisplayAlert("Mensaje", "Unable to get location", "Ok");
        }
    }

    protected override void OnDisappearing()
    {
        // Cancels a location request still pending when the page leaves, so no alert is raised on
        // a page that is no longer shown.
        if (cts != null && !cts.IsCancellationRequested)
            cts.Cancel();
        base.OnDisappearing();
    }
}
