/// <summary>
/// Post data of "login/bindUser". It carries no fields: the server binds the account of the
/// session the request comes with.
/// </summary>
public class CWebMessage_BindUser
{
}
