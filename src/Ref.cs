/*
 * Wraps a getter and setter pair so a value held elsewhere can be read and written through Value;
 * nothing is stored here.
 */
using System;

// you can set a void accessor and a void mutator.
// http://stackoverflow.com/questions/621287/how-to-get-the-contents-of-a-variable-as-defined-by-the-caller-in-c
class Ref<T> {
	public Ref(Func<T> getter, Action<T> setter) {
		this.getter = getter;
		this.setter = setter;
	}

	public T Value {
		get {return getter();}
		set {setter(value);}
	}

	readonly Func<T> getter;
	readonly Action<T> setter;
}
