// A plain stand-in for the web export page's script: no online map service.
// Shows the exported tiles: drag to pan, wheel to zoom. The settings come from unmined.options.js.
// Zoom index i (0..maxZoom) shows the tiles of zoom level i + minZoom, where a block is 2^(i + minZoom) pixels.
(function () {
    var map = document.getElementById("map");
    var zoom = defaultZoom;
    var centerX = (minRegionX + maxRegionX + 1) * 256;
    var centerZ = (minRegionZ + maxRegionZ + 1) * 256;
    var images = {};
    var drag = null;

    function scale() {
        return Math.pow(2, zoom + minZoom);
    }

    function draw() {
        var s = scale(), level = zoom + minZoom;
        var left = centerX * s - map.clientWidth / 2, top = centerZ * s - map.clientHeight / 2;
        var x0 = Math.max(Math.floor(left / 256), Math.floor(minRegionX * 2 * s));
        var x1 = Math.min(Math.floor((left + map.clientWidth) / 256), Math.ceil((maxRegionX + 1) * 2 * s) - 1);
        var z0 = Math.max(Math.floor(top / 256), Math.floor(minRegionZ * 2 * s));
        var z1 = Math.min(Math.floor((top + map.clientHeight) / 256), Math.ceil((maxRegionZ + 1) * 2 * s) - 1);
        var shown = {};
        for (var z = z0; z <= z1; z++) {
            for (var x = x0; x <= x1; x++) {
                var key = level + "/" + x + "/" + z;
                var img = images[key];
                if (!img) {
                    img = images[key] = document.createElement("img");
                    img.draggable = false;
                    img.onerror = function () { this.style.visibility = "hidden"; };
                    img.src = "tiles/zoom." + level + "/" + x + "/tile." + x + "." + z + "." + tileImageFormat;
                    img.key = key;
                }
                img.style.left = (x * 256 - left) + "px";
                img.style.top = (z * 256 - top) + "px";
                shown[key] = true;
                if (img.parentNode !== map) map.appendChild(img);
            }
        }
        Array.prototype.slice.call(map.children).forEach(function (child) {
            if (!shown[child.key]) map.removeChild(child);
        });
    }

    map.onmousedown = function (e) { drag = { x: e.clientX, y: e.clientY }; };
    window.onmouseup = function () { drag = null; };
    window.onmousemove = function (e) {
        if (!drag) return;
        centerX -= (e.clientX - drag.x) / scale();
        centerZ -= (e.clientY - drag.y) / scale();
        drag = { x: e.clientX, y: e.clientY };
        draw();
    };
    map.onwheel = function (e) {
        e.preventDefault();
        var next = Math.max(0, Math.min(maxZoom, zoom + (e.deltaY < 0 ? 1 : -1)));
        var dx = e.clientX - map.clientWidth / 2, dz = e.clientY - map.clientHeight / 2;
        centerX += dx / scale();
        centerZ += dz / scale();
        zoom = next;
        centerX -= dx / scale();
        centerZ -= dz / scale();
        draw();
    };
    window.onresize = draw;
    draw();
})();
