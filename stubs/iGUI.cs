// Working replacement for the iGUI asset's elements: each element is a MonoBehaviour on its own
// object, placed in its container; setters, absolute rects, fades and scales animated over the
// given seconds, and touches that reach the screen's code component only while the element and
// every container above it are enabled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace iGUI
{
	public class iGUIElement : MonoBehaviour
	{
		public new bool enabled = true;
		public float opacity = 1;
		public float scale = 1;
		public float rotation;
		public Rect positionAndSize = new Rect(0, 0, 64, 64);
		public GUIContent label = new GUIContent();
		[NonSerialized] internal MonoBehaviour m_codeComponent;
		float m_fFadeTo, m_fFadeSpeed, m_fScaleTo, m_fScaleSpeed;

		public void setEnabled(bool _enabled) { enabled = _enabled; }
		public void setOpacity(float _opacity) { opacity = _opacity; m_fFadeSpeed = 0; }
		public void setScale(float _scale) { scale = _scale; m_fScaleSpeed = 0; }
		public void setPosition(Vector2 pos) { positionAndSize.x = pos.x; positionAndSize.y = pos.y; }
		public void setWidth(float width) { positionAndSize.width = width; }
		public void setHeight(float height) { positionAndSize.height = height; }
		public void setRotation(float _rotation) { rotation = _rotation; }

		public Rect getAbsoluteRect()
		{
			Rect r = positionAndSize;
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				iGUIElement e = t.GetComponent<iGUIElement>();
				if (e != null) { r.x += e.positionAndSize.x; r.y += e.positionAndSize.y; }
			}
			return r;
		}

		public void fadeTo(float _opacity, float seconds)
		{
			m_fFadeTo = _opacity;
			m_fFadeSpeed = seconds > 0 ? Math.Abs(_opacity - opacity) / seconds : float.MaxValue;
		}
		public void scaleTo(float _scale, float seconds)
		{
			m_fScaleTo = _scale;
			m_fScaleSpeed = seconds > 0 ? Math.Abs(_scale - scale) / seconds : float.MaxValue;
		}

		static float Toward(float v, float target, float step)
		{
			return Math.Abs(target - v) <= step ? target : v + Math.Sign(target - v) * step;
		}

		void Update()
		{
			if (m_fFadeSpeed > 0) { opacity = Toward(opacity, m_fFadeTo, m_fFadeSpeed * Time.deltaTime); if (opacity == m_fFadeTo) m_fFadeSpeed = 0; }
			if (m_fScaleSpeed > 0) { scale = Toward(scale, m_fScaleTo, m_fScaleSpeed * Time.deltaTime); if (scale == m_fScaleTo) m_fScaleSpeed = 0; }
		}

		/// <summary>Enabled, and every container above it enabled too.</summary>
		public bool Visible
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					iGUIElement e = t.GetComponent<iGUIElement>();
					if (e != null && !e.enabled) return false;
				}
				return true;
			}
		}

		/// <summary>A touch on this element: phase is ClickDown, Click or ClickUp.</summary>
		public bool Touch(string phase)
		{
			if (!Visible || m_codeComponent == null) return false;
			MethodInfo m = m_codeComponent.GetType().GetMethod(name + "_" + phase, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return false;
			m.Invoke(m_codeComponent, new object[] { this });
			return true;
		}
	}

	public class iGUIImage : iGUIElement
	{
		public Texture image;
	}
	public class iGUIButton : iGUIElement { }
	public class iGUILabel : iGUIElement { }
	public class iGUIContainer : iGUIElement { }
	public class iGUISwitch : iGUIElement { }
	public class iGUIProgressBar : iGUIElement
	{
		public float value;
	}

	public class iGUIRoot : iGUIElement
	{
		public bool dynamicFontResizing;

		/// <summary>
		/// Not part of iGUI: builds the elements of a screen from its code component's iGUI fields, one
		/// object per field named after it, each placed in the container containerOf names (the root
		/// for containers, else container1), and fills the fields.
		/// </summary>
		public static void Build(MonoBehaviour code, Func<string, string> containerOf)
		{
			Dictionary<string, iGUIElement> elements = new Dictionary<string, iGUIElement>();
			FieldInfo[] fields = code.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
				.Where(f => typeof(iGUIElement).IsAssignableFrom(f.FieldType)).ToArray();
			foreach (FieldInfo f in fields)
			{
				GameObject go = new GameObject(f.Name);
				iGUIElement e = (iGUIElement)go.AddComponent(f.FieldType);
				e.m_codeComponent = code;
				f.SetValue(code, e);
				elements[f.Name] = e;
			}
			foreach (iGUIElement e in elements.Values)
			{
				if (e is iGUIRoot) { e.transform.parent = code.transform; continue; }
				string parentName = containerOf(e.name) ?? (e is iGUIContainer ? "root1" : "container1");
				e.transform.parent = elements[parentName].transform;
			}
		}

		/// <summary>Not part of iGUI: the elements of the screens in the scene, by name.</summary>
		public static iGUIElement Element(string _name)
		{
			return FindSceneObjectsOfType(typeof(iGUIElement)).Cast<iGUIElement>().FirstOrDefault(e => e.name == _name);
		}
	}
}
