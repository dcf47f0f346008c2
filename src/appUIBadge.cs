/*
 * Wraps a badge GameObject and the label under it, so callers can show or hide it and set its
 * text. A null root leaves the wrapper inert.
 */
using UnityEngine;

public class appUIBadge
{
	private GameObject	m_Root;
	private UILabel    m_Label;

	public appUIBadge( GameObject root )
	{
		if( root != null )
		{
			m_Root = root;
			// By default the label is found under the child name "Label". SetLabel can replace it
			// later.
			m_Label = NGUIUtil.FindChildComponentAll<UILabel>( root, "Label", true );
		}
	}

	public void Activate()
	{
		if( m_Root != null )
		{
			m_Root.SetActive( true );
		}
	}

	public void Deactivate()
	{
		if( m_Root != null )
		{
			m_Root.SetActive( false );
		}
	}

	public void SetLabel( UILabel label )
	{
		m_Label = label;
	}

	public void SetLabel( string name )
	{
		if( m_Root != null )
		{
			// The result of the search replaces the current label, even when nothing is found.
			m_Label = NGUIUtil.FindChildComponentAll<UILabel>( m_Root, name, true );
		}
	}

	public void SetString( string value )
	{
		if( m_Label != null )
		{
			m_Label.text = value;
		}
	}

	public void SetNum( int value )
	{
		// Numbers are shown through their plain ToString form.
		SetString( value.ToString() );
	}
}
