/*
 * Callback that hears only whether an operation succeeded.
 */
namespace ZalviZo
{
	public delegate void FacebookCallback(bool success);
}
