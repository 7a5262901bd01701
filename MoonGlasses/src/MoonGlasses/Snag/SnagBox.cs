using System;

namespace MoonGlasses.Snag {

    public abstract class SnagBox<T> where T : SnagBox<T>, new() {

        // Box a value of the boxed type T.
        public static T Box(object inner) {
            // Each call makes a new box; nothing checks inner against BoxedType.
            T box = new T();
            box.Inner = inner;
            return box;
        }

        public object Inner { get; private set; }

        public abstract Type BoxedType { get; }

        protected SnagBox() {}
    }
}
