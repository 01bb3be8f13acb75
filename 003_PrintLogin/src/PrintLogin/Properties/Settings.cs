namespace PrintLogin.Properties
{
    internal sealed class Settings
    {
    }
}
