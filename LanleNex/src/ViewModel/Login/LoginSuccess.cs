namespace LanleNex.ViewModel.Login
{
    /// <summary>
    /// 登录成功消息（SignInViewModel 发布，LoginViewModel 接收）
    /// </summary>
    public struct LoginSuccess
    {
    }
}
