// El arranque: hace la parte del host como Android y nada más. Crea MainApplication, llama a
// OnCreate (que construye la app con MauiProgram.CreateMauiApp), lanza MainActivity y, una vez
// asentado el arranque, imprime la página que la app muestra. Con un correo, inicia sesión con esa
// cuenta como un usuario: toca "Iniciar sesión" en la página de inicio de sesión, espera la página
// que sigue (o una alerta nueva) e imprime la pantalla ya asentada.
using MiroLia.Example;
using MiroLia.Views;

if (args.Length < 1)
{
    Console.WriteLine("uso: dotnet run --project example -- <servidor stub> [correo]");
    return 2;
}

Host.UseServer(args[0]);
Host.Start();
Screen.Settle();
Console.WriteLine(Screen.Print());

if (args.Length > 1)
{
    if (Screen.Current is not MainPage login)
    {
        Console.WriteLine("La sesión ya estaba iniciada.");
        return 0;
    }
    Host.LogIn(login, args[1]);
    Screen.Settle();
    Console.WriteLine(Screen.Print());
}
return 0;
