/*
 * Signals an SDL failure. ErrorDetail joins the given message with SDL_GetError's text, and Main
 * prints it before exiting with 1.
 */
using System;
using Tao.Sdl;

#region SDL Exception
public sealed class SdlException : Exception
{
    public string ErrorDetail = string.Empty;

    public SdlException()
    {

    }

    public SdlException(string message)
    {
        this.ErrorDetail = string.Format(StringResourceLoader.LoadString(1966441568), message, Sdl.SDL_GetError());
    }
}
#endregion
