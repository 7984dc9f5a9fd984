/*
 * Tags a class with optional document text, a title and a description; one tag per class.
 */
using System;

namespace Jalvabex.Tween {
	/// <summary>
	/// With Inherited = false, subclasses of a tagged action, such as the material-slot texture
	/// setters, carry their own tag.
	/// </summary>
	[System.AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class TweenDocumentAttribute : Attribute {
		string document = string.Empty;

		public TweenDocumentAttribute() {
			document = string.Empty;
		}

		public TweenDocumentAttribute(string document) {
			this.document = document;
		}

		public string Document {
			get { return document; }
			set { document = value; }
		}

		public string Title { get; set; }

		public string Description { get; set; }
	}
}
