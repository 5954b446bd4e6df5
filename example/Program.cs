// El arranque: hace la parte del host como Android y nada más. Crea MainApplication, llama a
// OnCreate (que construye la app con MauiProgram.CreateMauiApp), lanza MainActivity e imprime la
// página que la app muestra. Con un correo, inicia sesión con esa cuenta como un usuario: toca
// "Iniciar sesión" en la página de inicio de sesión e imprime la página que sigue.
using Android.Runtime;
using Microsoft.Identity.Client;
using MiroLia.Example;
using MiroLia.Views;

if (args.Length < 1)
{
    Console.WriteLine("uso: dotnet run --project example -- <servidor stub> [correo]");
    return 2;
}

Host.UseServer(args[0]);
Host.Start();
Console.WriteLine(Screen.Print());

if (args.Length > 1)
{
    if (Screen.Current is not MainPage login)
    {
        Console.WriteLine("La sesión ya estaba iniciada.");
        return 0;
    }
    PublicClientApplication.InteractiveUsername = args[1];
    login.LogInTapGestureRecognizer_Tapped(login, EventArgs.Empty);
    Screen.WaitFor(() => Screen.Current is not MainPage || AndroidHost.Alerts.Count > 0);
    Console.WriteLine(Screen.Print());
}
return 0;
